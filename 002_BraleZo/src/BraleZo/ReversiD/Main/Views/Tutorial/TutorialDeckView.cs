/*
 * A two-stage tutorial step. First a balloon under the leader area appears, with a mask leaving
 * the leader rectangle open. The next button runs Update. On the first tap it hides balloon 1,
 * shows balloon 2 and swaps to a two-rectangle mask. On the second tap, once balloon 2 is visible,
 * it completes. Both balloons sit on the foreground stage and are released in Destroy.
 */
using System;
using pumpkin.display;
using pumpkin.geom;
using UnityEngine;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main.Helpers;
using BraleZo.ReversiD.Views;

namespace BraleZo.ReversiD.Main.Views.Tutorial
{
	public class TutorialDeckView : MainSceneTutorialView
	
	{
		private Vector2 mBalloonPosition_1;
		private Vector2 mBalloonPosition_2;
		private Rect mLeaderRect;
		private Rect mDeckRect;
		private BackgroundView mBg_mc;
		private TutorialBalloon mBalloon_1_mc;
		private TutorialBalloon mBalloon_2_mc;


		public TutorialDeckView(Rect leaderRect, Rect deckRect, Action completeCallback)
		{
			mLeaderRect = leaderRect;
			mDeckRect = deckRect;
			// Each balloon is centred horizontally on its rectangle, 10 above the bottom edge: a
			// leader rect at (0, 100) sized 200 by 80 gives (100, 170).
			mBalloonPosition_1 = new Vector2(mLeaderRect.x + mLeaderRect.width * 0.5f, mLeaderRect.yMax - 10);
			mBalloonPosition_2 = new Vector2(mDeckRect.x + mDeckRect.width * 0.5f, mDeckRect.yMax - 10);
						
			mCompleteCallback = completeCallback;

			AddChildren();
			Layout();
			InitNextButton( () => {
				// The press goes to Update, not Complete, so the first tap moves to the second
				// stage.
				Update();
			});

			Show(DELAY);
		}
		
		
		public override void Destroy()
		{
			HideMask();

			RemoveBalloon(mBalloon_1_mc);
			RemoveBalloon(mBalloon_2_mc);

			mBg_mc.Destroy();
			
			base.Destroy();
		}
		
		
		protected override void Layout()
		{
			base.Layout();
			
			mBalloon_1_mc.x = mBalloonPosition_1.x;
			mBalloon_1_mc.y = mBalloonPosition_1.y;

			mBalloon_2_mc.x = mBalloonPosition_2.x;
			mBalloon_2_mc.y = mBalloonPosition_2.y;
		}


		protected override pumpkin.tweener.TweenerObj Show(float delay)
		{
			return base.Show(delay).OnComplete( () => {
				ShowBalloon1();
				mNextButton.Enabled = true;
			});
		}
		
		protected override void Hide()
		{
			base.Hide();
			mBalloon_1_mc.Hide();
			mBalloon_2_mc.Hide();
		}

		
		private void AddChildren()
		{
			mBg_mc = new BackgroundView(0, true);
			addChild(mBg_mc);
			
			AddAsset(LinkageSWF.CreateMovieClip(LinkageSWF.TUTORIAL, "TutorialView_DECK_10"));
			
			var balloon_1_mc = AsMovieClip(mAsset_mc, "balloon_1_mc");
			mBalloon_1_mc = new TutorialBalloon(balloon_1_mc, true);
			
			var balloon_2_mc = AsMovieClip(mAsset_mc, "balloon_2_mc");
			mBalloon_2_mc = new TutorialBalloon(balloon_2_mc, true);
			
			AddBalloon(mBalloon_1_mc);
			AddBalloon(mBalloon_2_mc);
		}
		
		
		private void Update()
		{
			// A visible second balloon marks the second stage, so this tap ends the tutorial.
			if (mBalloon_2_mc.visible)
			{
				Complete();
				return;
			}
			
			ShowBalloon2();
		}
		
		
		private void ShowBalloon2()
		{
			mBalloon_1_mc.Hide();
			mBalloon_2_mc.Show();
			
			// The first mask is removed before ShowMask builds the new one.
			HideMask();
			
			// With a leader rect of (0, 100, 200, 80) and a deck rect of (0, 180, 600, 120), this
			// gives (200, 100, 400, 160) and (0, 180, 600, 120).
			var leaderRect = new Rect(mLeaderRect.xMax, mLeaderRect.y, mDeckRect.xMax - mLeaderRect.xMax, (mLeaderRect.yMax - mLeaderRect.y) * 2);		
			var deckRect = new Rect(mDeckRect.x, mLeaderRect.yMax, mDeckRect.xMax - mLeaderRect.x, mDeckRect.yMax - mLeaderRect.yMax);			
			ShowMask(leaderRect, deckRect);			
		}
		
		
		private void ShowBalloon1()
		{
			mBalloon_1_mc.Show();
			ShowMask(mLeaderRect);			
		}

	}
}
