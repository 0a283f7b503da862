/*
 * Runs the store-review prompt flows shown on the title screen. Each public entry point either
 * calls its completion callback at once, when the review reward has already been received, or
 * serially runs a review check, a reward check and then the callback. It starts that routine and
 * also returns it. Each check coroutine creates a controller only when TutorialHelper reports it
 * is required, and waits until that controller's completion clears its flag.
 * TutorialReviewController loads the tutorial bundles and then shows a review alert; choosing to
 * review records status "2" and opens the store URL before completing.
 */
using System.Collections;
using pumpkin.display;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Alerts;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main.Helpers;
using System;

namespace BraleZo.ReversiD.Main.Controllers
{
	public static class ReviewFactory
	{
		// チュートリアル1解禁後のタイトル画面
		public static Routine CheckReview_1 (ImmutableBattleAreaListModel quests, DisplayObjectContainer container_mc, Action completeCallback)
		{
			// Example: if the reward was already received, only completeCallback runs. Otherwise
			// the review prompt, then the reward prompt, then the callback run in that order.
			var task = TutorialHelper.IsReceivedReviewReward ? 
				Routine.Func (completeCallback) : 
				Routine.Serial (
					CheckReview_1 (quests, container_mc),
					CheckReviewReward_1 (container_mc),
				Routine.Func (completeCallback));
			// Started here and returned, so callers only hold the running routine and must not
			// start it again.
			UnityUtils.StartCoroutine (task);
			return task;
		}

		// チュートリアル完了後のタイトル画面
		public static Routine CheckReview_2 (DisplayObjectContainer container_mc, Action completeCallback)
		{
			var task = TutorialHelper.IsReceivedReviewReward ? 
				Routine.Func (completeCallback) : 
				Routine.Serial (
					CheckReview_2 (container_mc),
					CheckReviewReward_2 (container_mc),
					Routine.Func (completeCallback));
			UnityUtils.StartCoroutine (task);
			return task;
		}

		static IEnumerator CheckReview_1 (ImmutableBattleAreaListModel quests, DisplayObjectContainer container_mc)
		{
			// wait starts false, so the loop below finishes at once when no prompt is required.
			bool wait = false;
			if (TutorialHelper.RequiredReview_1 (quests))
			{
				wait = true;
				// The completion lambda clears wait, which releases the loop on the next frame.
				TutorialReviewController.Create_1 (container_mc, () => {
					wait = false;
				});
			}
			while (wait)
			{
				yield return null;
			}
		}

		static IEnumerator CheckReviewReward_1 (DisplayObjectContainer container_mc)
		{
			bool wait = false;
			// Uses the same wait pattern as the review check; the reward controller is created
			// only when required.
			if (TutorialHelper.RequiredReviewReward_1)
			{
				wait = true;
				TutorialReviewRewardController.Create_1 (container_mc, () => {
					wait = false;
				});
			}
			while (wait)
			{
				yield return null;
			}
		}

		static IEnumerator CheckReview_2 (DisplayObjectContainer container_mc)
		{
			bool wait = false;
			// Variant 2 takes no quest list; whether the prompt is needed depends on
			// TutorialHelper alone.
			if (TutorialHelper.RequiredReview_2)
			{
				wait = true;
				TutorialReviewController.Create_2 (container_mc, () => {
					wait = false;
				});
			}
			while (wait)
			{
				yield return null;
			}
		}

		static IEnumerator CheckReviewReward_2 (DisplayObjectContainer container_mc)
		{
			bool wait = false;
			if (TutorialHelper.RequiredReviewReward_2)
			{
				wait = true;
				TutorialReviewRewardController.Create_2 (container_mc, () => {
					wait = false;
				});
			}
			while (wait)
			{
				yield return null;
			}
		}
	}

	/// <summary>
	/// レビュー演出を制御するクラスです。
	/// </summary>
	public class TutorialReviewController : AbstractTutorialController
	{
		private TutorialReviewController (DisplayObjectContainer container, TutorialStatusBit statusBit, Action completeCallback) : 
			base (container, statusBit, completeCallback)
		{
			// Default status value; AddView changes it to "2" only on the positive choice, before
			// its second Progress call.
			mTutorialStatusValue = "1";
		}

		public static TutorialReviewController Create_1 (DisplayObjectContainer container, Action completeCallback)
		{
			TutorialReviewController controller = null;
			// Captured before assignment so the wrapper can destroy this controller after
			// notifying the caller.
			controller = new TutorialReviewController (container, TutorialStatusBit.REVIEW_1, () => {
				if (completeCallback != null)
				{
					completeCallback();
				}
				controller.Destroy();
				controller = null;
			});
			controller.Appear (true);
			return controller;
		}

		public static TutorialReviewController Create_2 (DisplayObjectContainer container, Action completeCallback)
		{
			TutorialReviewController controller = null;
			controller = new TutorialReviewController (container, TutorialStatusBit.REVIEW_2, () => {
				if (completeCallback != null)
				{
					completeCallback();
				}
				controller.Destroy();
				controller = null;
			});
			controller.Appear (true);
			return controller;
		}
			
        #region -xxxxxxxxxxxxxxxxxxxxxxxx ライフサイクル

        public override void Appear (bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
        {
            // 親クラスの処理実行
            base.Appear(animated, destinationContent, navigationOptions);

            // Order matters: the bundles load first, then Progress, and only then is the alert
            // view added.
            LoadTutorialBundles(() => {
				
                Progress((progress) => {
                	AddView();
                });
            });
        }
        
        public override void Disappear (bool animated)
        {
            // 親クラスの処理実行
            base.Disappear (animated);
        }
        
        public override void Destroy ()
        {
            // 親クラスの処理実行
            base.Destroy ();
        }
        #endregion
        
        
        #region -xxxxxxxxxxxxxxxxxxxxxxxx 演出処理

        /// <summary>
		/// チュートリアルレビュー
		/// </summary>
        private void AddView ()
        {
			Alert.Create (mContainer_mc, "レビュー投稿で\n星のかけらゲット!", "気に入ったらアプリのレビューを書いてね!投稿してくれたら星のかけら1つプレゼント!", "レビューする", "あとで", (alert, index) => {
                
				// On the positive choice the store opens after Progress completes. "Later"
				// completes immediately and leaves the status at "1".
				if (alert.IsSelectPositive) {
					mTutorialStatusValue = "2";

					Progress ((progress) => {
						UnityEngine.Application.OpenURL (StaticData.Instance.StoreURL);
						Complete ();
					});

				} else {
					Complete ();
				}

			}, "sfx_sys005");
        }
        #endregion
	}
}
