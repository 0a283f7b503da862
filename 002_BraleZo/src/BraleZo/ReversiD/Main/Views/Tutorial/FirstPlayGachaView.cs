/*
 * A single tutorial step that dims the screen with a backdrop and shows one centred balloon; a tap
 * after the fade-in finishes it. The order in the constructor matters: AddChildren creates the
 * balloon that Layout positions, InitNextButton creates the disabled button, and Show fades in.
 * When the fade ends, Show pops the balloon and enables the button. Complete hides the balloon and
 * backdrop before calling the stored callback.
 */
using System;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main.Helpers;
using BraleZo.ReversiD.UIControls;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;
using pumpkin.display;
using UnityEngine;

namespace BraleZo.ReversiD.Main.Views.Tutorial
{
	public class FirstPlayGachaView : MainSceneTutorialView
	
	{
		private BackgroundView mBg_mc;
		private TutorialBalloon mBalloon_mc;
				

		public FirstPlayGachaView(Action completeCallback)
		{
			mCompleteCallback = completeCallback;

			AddChildren();
			Layout();
			InitNextButton( () => {
				Complete();
			});

			Show(DELAY);
		}
		
		
		public override void Destroy()
		{
			if (mBalloon_mc != null)
			{
				mBalloon_mc.Destroy();
				// The balloon hangs under mAsset_mc, not this view, so it is removed from there.
				mAsset_mc.removeChild(mBalloon_mc);
				mBalloon_mc = null;
			}
			
			if (mBg_mc != null)
			{
				mBg_mc.Destroy();
				removeChild(mBg_mc);
				mBg_mc = null;
			}

			base.Destroy();
		}

		
		protected override void Layout()
		{
			base.Layout();
			
			// Puts the balloon at the centre of the stage.
			mBalloon_mc.x = LayoutUtils.STAGE_W * 0.5f;
			mBalloon_mc.y = LayoutUtils.STAGE_H * 0.5f;
		}


		protected override pumpkin.tweener.TweenerObj Show(float delay)
		{
			return base.Show(delay).OnComplete( () => {
				ShowBalloon();
				mNextButton.Enabled = true;
			});
		}


		protected override void Hide()
		{
			base.Hide();

			mBalloon_mc.Hide();
			mBg_mc.visible = false;
		}

		
		private void AddChildren()
		{
			mBg_mc = new BackgroundView(0.6f, true);
			addChild(mBg_mc);
			
			AddAsset(null);
			
			// A zero pointer offset leaves the hand at its default place near the balloon's
			// bottom-right.
			mBalloon_mc = new TutorialBalloon(LinkageSWF.CreateMovieClip(LinkageSWF.FIRST_PLAY, "FirstGachaBalloon"), true, Vector2.zero);
			mAsset_mc.addChild(mBalloon_mc);

		}


		private void ShowBalloon()
		{
			mBalloon_mc.Show();
		}

	}
}
