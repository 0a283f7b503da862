/*
 * A tutorial step that points at the deck auto button. The balloon is centred over the button, 10
 * above its top. The mask leaves the button's rectangle open. The flow is fade in, then balloon,
 * mask and next button; a tap completes the step and fires the callback.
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
using BraleZo.ReversiD.Views;

namespace BraleZo.ReversiD.Main.Views.Tutorial
{
	public class TutorialDeckAutoView : MainSceneTutorialView
	
	{
		private Rect mAutoButtonRect;
		private BackgroundView mBg_mc;
		private TutorialBalloon mBalloon_mc;


		public TutorialDeckAutoView(Rect autoButtonRect, Action completeCallback)
		{
			mAutoButtonRect = autoButtonRect;
			// Rect is a struct, so this trims only the stored copy: a button 100 high is masked 90
			// high, with the cut at the bottom.
			mAutoButtonRect.height -= 10;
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
			RemoveBalloon(mBalloon_mc);
			HideMask();

			mBg_mc.Destroy();
			
			base.Destroy();
		}
		
		
		protected override void Layout()
		{
			base.Layout();

			// With a button at x 200 and width 120, the balloon sits at x 260.
			mBalloon_mc.x = mAutoButtonRect.x + mAutoButtonRect.width * 0.5f;
			mBalloon_mc.y = mAutoButtonRect.y - 10;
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
			// The backdrop is destroyed in Destroy; the balloon lives on the foreground stage and
			// is released by RemoveBalloon.
			mBg_mc = new BackgroundView(0, true);
			addChild(mBg_mc);
			
			AddAsset(LinkageSWF.CreateMovieClip(LinkageSWF.TUTORIAL, "TutorialView_DECK_AUTO_9"));

			var balloon_mc = AsMovieClip(mAsset_mc, "balloon_mc");
			mBalloon_mc = new TutorialBalloon(balloon_mc, true, new Vector2(0, -68));
			AddBalloon(mBalloon_mc);
		}
		
		
		private void ShowBalloon()
		{
			mBalloon_mc.Show();
			ShowMask(mAutoButtonRect);
		}
		
	}
}
