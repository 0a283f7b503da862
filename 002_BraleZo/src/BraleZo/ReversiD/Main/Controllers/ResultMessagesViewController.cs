/*
 * Shows post-result messages one after another in the modal layer and reports which content to
 * move to next. Create merges the list into the user manager first. If the list is null or empty,
 * Create completes at once with UNKNOWN and returns null. Otherwise the controller's completion
 * callback forwards the target content and then destroys the controller. Appear runs a serial
 * coroutine in a fixed order: class-match result, cup result, each black/white match result with
 * its own messages, then the remaining message types, and finally Complete. Each result step locks
 * input while its swf bundles load, then waits on a flag that the display's close callback clears.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using pumpkin.display;
using BraleZo.ReversiD.Main.Helpers;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Alerts;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Main.Views;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Services;
using BraleZo.ReversiD.Views;


namespace BraleZo.ReversiD.Main.Controllers
{
    public partial class ResultMessagesViewController :  AppViewController
    {
		ResultMessageListModel mMessageList;
        Action<Content> mCompleteCallback;

	    BackgroundView mBg_mc;

        ResultMessagesViewController(DisplayObjectContainer container, ResultMessageListModel messageList, Action<Content> completeCallback) : base(container)
        {
			mMessageList = messageList;
			mCompleteCallback = completeCallback;
        }

		public static ResultMessagesViewController Create(ResultMessageListModel messageList, Action<Content> callback) {
			// The merge runs before the emptiness check, so it happens even when nothing will be
			// shown.
			UserManager.Instance.MergeResultMessageList(messageList);
			if (messageList == null || messageList.IsEmptyMessage) {
				if (callback != null) callback(Content.UNKNOWN);
				return null;
			}

			ResultMessagesViewController controller = null;
			// The lambda captures the local variable; it is assigned here before Appear, so it is
			// set whenever the callback fires.
			controller = new ResultMessagesViewController(CameraHelper.ModalLayer, messageList, (Content toContent) => {
				if (callback != null) callback(toContent);
				controller.Destroy();
				controller = null;
			});
			controller.Appear(true);

			return controller;
		}

        public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
        {
            base.Appear(animated, destinationContent, navigationOptions);

			// If the list is empty, the controller completes straight away with UNKNOWN and starts
			// no steps.
			if (mMessageList == null || mMessageList.IsEmptyMessage) {
				Complete(Content.UNKNOWN);
				return;
			}

			StartAppearTask();
		}

		public override void Disappear (bool animated)
		{
			base.Disappear (animated);
		}

		public override void Destroy ()
		{
			base.Destroy();
		}

		void StartAppearTask() {
			RemoveBackground();

			MainScene.Instance.Unlock();
			AddBackground();

			// Iterator bodies do not run until enumerated, so each step reads its part of
			// mMessageList only when the serial routine reaches it. Results are shown before
			// messages of the same kind.
			mAppearTask = Routine.Serial(
				CheckResultClassMatch(),
				CheckMessages(ResultMessageType.CLASS_MATCH),
				CheckResultCup(),
				CheckMessages(ResultMessageType.CUP),
				CheckResultsBWMatch(),
				CheckMessages(ResultMessageType.SNS_LINK),
				CheckMessages(ResultMessageType.BONUS),
				CheckMessages(ResultMessageType.UNKNOWN),
				CheckMessages(ResultMessageType.PURCHASE),
				Routine.Func(() => {
					Complete(Content.UNKNOWN);
				})
			);
			UnityUtils.StartCoroutine(mAppearTask);
		}

		IEnumerator CheckResultClassMatch() {
			// This step returns without showing anything when there is no last-season result or
			// its class id is UNKNOWN.
			var classMatchLastSeasonResult = mMessageList == null ? null : mMessageList.ClassMatchLastSeasonResult;

			if (classMatchLastSeasonResult == null || classMatchLastSeasonResult.LastClassId == ClassMatchId.UNKNOWN) {
				yield break;
			}

			// Hardware keys stay disabled from the load until the display closes. The scene lock
			// covers only the bundle load, so the display can still take taps.
			HardKeyInputService.Instance.Enabled = false;
			MainScene.Instance.Lock(true);
			yield return LoadSwfBundles(new [] {LinkageSWF.CLASSMATCH, LinkageSWF.CLASSMATCH_INFO_PLATE, LinkageSWF.COMMON_CLASSMATCH_PLATE, LinkageSWF.COMMON_CLASSMATCH_TEXT});
			MainScene.Instance.Unlock();

			// The close callback frees the display, removes it from the view and unloads the
			// bundles. Clearing this flag lets the frame-by-frame wait below end.
			bool waiting = true;
			ClassMatchResultDisplay result_mc = null;
			result_mc = new Main.Views.ClassMatchResultDisplay(classMatchLastSeasonResult.IsMigration, classMatchLastSeasonResult.LastClassId, classMatchLastSeasonResult.DisplayLastSeasonName, classMatchLastSeasonResult.LastClassRank, classMatchLastSeasonResult.LastClassPoint, () => {
				result_mc.Destroy();
				mView_mc.removeChild(result_mc);
				result_mc = null;
				waiting = false;
				UnloadSwfBundles();
			});
			mView_mc.addChild(result_mc);
			result_mc.Show();

			while (waiting) {
				yield return null;
			}
			HardKeyInputService.Instance.Enabled = true;
		}

		IEnumerator CheckResultCup() {
			var cupResult = mMessageList.CupResult;

			if (cupResult == null) {
				yield break;
			}

			HardKeyInputService.Instance.Enabled = false;
			MainScene.Instance.Lock(true);
			yield return LoadSwfBundles(new [] {LinkageSWF.CUP});
			MainScene.Instance.Unlock();

			bool waiting = true;
			CupResultDisplay result_mc = null;
			result_mc = new CupResultDisplay(cupResult.CupTitleId, cupResult.Ranking, cupResult.Point, () => {
				result_mc.Destroy();
				mView_mc.removeChild(result_mc);
				result_mc = null;
				UnloadSwfBundles();
				waiting = false;
			});
			mView_mc.addChild(result_mc);
			result_mc.Show();

			while (waiting) {
				yield return null;
			}
			HardKeyInputService.Instance.Enabled = true;
		}

		IEnumerator CheckResultsBWMatch() {
			var resultList = mMessageList.BWMatchResultList;

			if (resultList == null) {
				yield break;
			}

			// Each finished match shows its result display, with the match's own swf, then its
			// messages.
			foreach (ImmutableBWMatchResultModel result in resultList) {
				// The per-match swf is identified by the pair "bwmatch" plus the match ID. The
				// same array is passed to the loader and to the display.
				var customSwfName = new string[] { "bwmatch", result.BWMatchID };

				HardKeyInputService.Instance.Enabled = false;
				MainScene.Instance.Lock(true);
				yield return LoadSwfBundles(new [] {LinkageSWF.BWMATCH, customSwfName});
				MainScene.Instance.Unlock();

				bool waiting = true;
				BWMatchResultDisplay result_mc = null;
				result_mc = new BWMatchResultDisplay(result.Num, result.WhiteWinCount, result.BlackWinCount, result.PlayerWinCount, customSwfName, () => {
					result_mc.Destroy();
					mView_mc.removeChild(result_mc);
					result_mc = null;
					UnloadSwfBundles();
					waiting = false;
				});
				mView_mc.addChild(result_mc);
				result_mc.Show();

				while (waiting) {
					yield return null;
				}
				HardKeyInputService.Instance.Enabled = true;

				// Messages attached to a match come right after that match's display, before the
				// next match is shown.
				if (result.MessageList != null) {
					foreach (ResultMessageModel message in result.MessageList) {
						yield return UnityUtils.StartCoroutine(ShowMessageAlert(message));
					}
				}
			}
		}

		IEnumerator CheckMessages(ResultMessageType messageType) {

			List<ResultMessageModel> list = mMessageList.GetMessageList(messageType);

			foreach(ResultMessageModel message in list) {
				// Waits for each alert coroutine to finish, so alerts appear one at a time.
				yield return UnityUtils.StartCoroutine(ShowMessageAlert(message));
			}
		}

		IEnumerator ShowMessageAlert(ResultMessageModel message) {

			bool waiting = true;

			if (message.HasButtonInfoList) {
				var alert = new LinksAlert(message.Title, message.Text, message.ButtonInfoList, (IAlert sender, int index) => {
					// The close button only ends the wait. Any other button passes its target
					// content to Complete and leaves waiting set, so the sequence does not move
					// past this alert.
					if (sender.IsSelectClose) {
						waiting = false;
						return;
					}
					Complete(message.ButtonInfoList[index].ToContent);
				});
				alert.ShowAt(mView_mc, "sfx_sys005");
			} else {
				Alert.Create(mView_mc, message.Title, message.Text, (IAlert sender, int i) => {
					waiting = false;
				}, "閉じる", "sfx_sys005");
			}

			while (waiting) {
				yield return null;
			}
		}

		/// <summary>
		/// The callback is cleared after the first call, so later calls do nothing. For example,
		/// after a link button completes, the final step's Complete has no effect.
		/// </summary>
		void Complete(Content toContent = Content.UNKNOWN) {

			if (mCompleteCallback != null) {
				mCompleteCallback(toContent);
				mCompleteCallback = null;
			}
		}

		/// <summary>
		/// Any existing background is removed first, so at most one is attached.
		/// </summary>
		void AddBackground() {
			RemoveBackground();
			mBg_mc = new BackgroundView(0f);
			mView_mc.addChild(mBg_mc);
		}

		void RemoveBackground() {

			if (mBg_mc != null) {
				mBg_mc.Destroy();
				mView_mc.removeChild(mBg_mc);
				mBg_mc = null;
			}
		}
    }
}
