/*
 * Tutorial step that dims the screen with a BackgroundView. Once the show tween finishes, it cuts
 * a mask hole at the given rectangle, shows a balloon above it and enables the next button, which
 * calls Complete. The constructor order matters: children exist before Layout places the balloon,
 * and the next button is set up before Show starts.
 */
using UnityEngine;


using System;
using pumpkin.events;
using pumpkin.display;
using pumpkin.geom;
using pumpkin.text;
using pumpkin.tweener;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;
using BraleZo.ReversiD.Assets;
using TouchScript.Gestures;

namespace BraleZo.ReversiD.Main.Views.Tutorial
{
	public class FirstPlayQuickBattleFocusView : MainSceneTutorialView
	{
		private Rect mFocusRect;
		private BackgroundView mBg_mc;
		private TutorialBalloon mBalloon_mc;

		/// <summary>
		/// クイックバトルのボタンにフォーカスするための View。
		/// 画面全体を黒で覆い、指定の部分のみくり抜く。
		/// 
		/// このビューに、最終的にクイックバトルのボタンを載せる実装は 
		/// レイヤー周りのマージン等が邪魔過ぎて、フォーカスの位置の計算が大変であったため
		/// このようになっている。
		/// </summary>
		public FirstPlayQuickBattleFocusView(Rect focusRect, Action completeCallback)
		{
			mFocusRect = focusRect;
			mCompleteCallback = completeCallback;

			AddChildren();
			Layout();
			InitNextButton(() => Complete());
			Show(DELAY);
		}

		public override void Destroy()
		{
			// Undoes what ShowBalloon and AddChildren set up before the base teardown.
			HideMask();
			RemoveBalloon(mBalloon_mc);

			mBg_mc.Destroy();

			base.Destroy();
		}

		protected override void Layout()
		{
			base.Layout();

			// Example: a rect at x 100, y 500 with width 200 anchors the balloon at (200, 500),
			// the middle of the rect's top edge.
			mBalloon_mc.x = mFocusRect.x + mFocusRect.width * 0.5f;
			mBalloon_mc.y = mFocusRect.y;
		}

		protected override TweenerObj Show(float delay)
		{
			// Showing the balloon and mask and enabling the next button wait until the base show
			// tween completes.
			return base.Show(delay).OnComplete(() => {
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
			mBg_mc = new BackgroundView(0f, true);
			addChild(mBg_mc);

			AddAsset(null);

			mBalloon_mc = new TutorialBalloon(LinkageSWF.CreateMovieClip(LinkageSWF.FIRST_PLAY, "FirstQuickBattleBalloon"), true);
			AddBalloon(mBalloon_mc);
		}
		
		private void ShowBalloon()
		{
			mBalloon_mc.Show();
			
			ShowMask(mFocusRect);
		}
	}
}
