/*
 * A tutorial step that points at the battle tab. It shows a balloon from the CLASS_MATCH_8 asset
 * on the foreground stage, placed at the top of the tab bar, and a mask that leaves the battle tab
 * rectangle open. When the fade-in ends, the balloon pops, the mask appears and the next button is
 * enabled. A tap completes the step, which hides the balloon and mask and fires the callback.
 */
using System;
using pumpkin.display;
using pumpkin.geom;
using pumpkin.tweener;
using UnityEngine;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main.Helpers;
using BraleZo.ReversiD.Tutorial.Views;
using BraleZo.ReversiD.UIControls;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;

namespace BraleZo.ReversiD.Main.Views.Tutorial
{
	public class TutorialClassMatchReleasedView : MainSceneTutorialView
	
	{
		private BackgroundView mBg_mc;
		private TutorialBalloon mBalloon_mc;
		private Rect mBattleTabRect;

		public TutorialClassMatchReleasedView(Rect battleTabRect, Action completeCallback)
		{
			mBattleTabRect = battleTabRect;
			mCompleteCallback = completeCallback;

			AddChildren();
			Layout();
			InitNextButton( () => {
				Complete();
			} );	
			
			Show(DELAY);
		}

		public override void Destroy()
		{
			HideMask();
			RemoveBalloon(mBalloon_mc);
			CameraHelper.Activate3Ds(false);
			
			base.Destroy();
		}
		
		
		protected override void Layout()
		{
			base.Layout();
			
			mBalloon_mc.x = LayoutUtils.STAGE_W * 0.5f;
			// The y value is the tab bar's top edge, stage height minus tab bar height.
			var y = LayoutUtils.STAGE_H - LayoutUtils.TAB_BAR_H;

			mBalloon_mc.y = y;
		}
		
		
		protected override TweenerObj Show(float delay)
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
		}


		private void AddChildren()
		{
			alpha = 0;
			mBg_mc = new BackgroundView(0, true);
			addChild(mBg_mc);
			
			AddAsset(LinkageSWF.CreateMovieClip(LinkageSWF.TUTORIAL, "TutorialView_CLASS_MATCH_8"));

			var balloon_mc = AsMovieClip(mAsset_mc, "balloon_mc");
			// The pointer offset of (0, -68) raises the hand against its default place beside the
			// balloon.
			mBalloon_mc = new TutorialBalloon(balloon_mc, true, new Vector2(0, -68));
			AddBalloon(mBalloon_mc);
		}
		
		
		private void ShowBalloon()
		{
			mBalloon_mc.Show();
			// The mask comes after the balloon pop, inside the same fade-in completion.
			ShowMask(mBattleTabRect);
		}

	}
}
