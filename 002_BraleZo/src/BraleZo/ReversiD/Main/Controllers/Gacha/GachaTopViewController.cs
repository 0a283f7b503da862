/*
 * Drives the gacha top screen. On each appearance it locks the scene and runs a serial coroutine
 * that loads assets and fetches the gacha list, then unlocks and either alerts that no gacha is
 * running or builds a GachaTopView whose callbacks start draws, open detail or law pages, or show
 * bingo status. A draw is validated (box slots, star pieces or gold) and confirmed before a
 * PremiumViewController or GoldViewController is pushed. After the full appear task completes
 * once, later appearances only refetch the list, unless an invalid-class error resets that flag.
 * The top view is rebuilt on each appearance and removed on disappearance.
 */
using System;
using System.Collections;

using BraleZo.ReversiD.Alerts;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Views;

using pumpkin.events;

using BraleZo.ReversiD.Main.Events;
using BraleZo.ReversiD.Main.Helpers;
using BraleZo.ReversiD.Main.Views.Gacha;
using BraleZo.ReversiD.Caches;
using BraleZo.ReversiD.Utils;

namespace BraleZo.ReversiD.Main.Controllers.Gacha
{
	public class GachaTopViewController : AppViewController
	{
		/// <summary>
		/// Set when an appear or update task reaches its final step; while true, StartAppearTask
		/// picks the lighter update task. FailGacha clears it for an invalid-class error, so the
		/// full task runs again.
		/// </summary>
		private bool mIsCompletedAppearTask = false;
		/// <summary>
		/// List backing the top view: replaced on each successful fetch or by the local first-play
		/// list, and updated in place when a purchase sync brings a new sale list.
		/// </summary>
		private MutableGachaListModel mGachaList;
		private GachaTopView mTopView_mc;
		
		public GachaTopViewController (AppDisplayObjectContainer container) : base (container)
		{
			Content = Content.GACHA_TOP;
			Title = "ガチャ";
			// Stays subscribed for the controller's lifetime and is removed in Destroy.
			UserManager.Instance.UpdateUserDataEvent += OnUserDataUpdated;
		}

		// AppViewController
		public override void Appear (bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
		{
			base.Appear (animated, destinationContent, navigationOptions);
			// During the first-play gacha both bars are hidden, matching ProfileHeaderHidden
			// below.
			if (FirstPlayHelper.RequiredFirstGacha) {
				NavigationController.NavigationBar.Hidden = true;
				TabBarController.TabBar.Hidden = true;
			}
			ReadyToContent ();
		}

		public override void Disappear (bool animated)
		{
			base.Disappear (animated);
			RemoveTopView ();
		}

		public override void Destroy ()
		{
			UserManager.Instance.UpdateUserDataEvent -= OnUserDataUpdated;
			RemoveTopView ();
			base.Destroy ();
		}

		public override bool ProfileHeaderHidden ()
		{
			return FirstPlayHelper.RequiredFirstGacha;
		}

		public override bool PreferredNavigationBarShadowHidden ()
		{
			return true;
		}

		public override NavigationBarTitleIcon PreferredNavigationBarTitleIcon ()
		{
			return NavigationBarTitleIcon.GACHA;
		}

		private void ReadyToContent ()
		{
			// Runs after the task's last step; the scene locked in StartAppearTask is unlocked
			// first.
			StartAppearTask (delegate {
				MainScene.Instance.Unlock ();
				ConnectPvP ();
				// An empty list outside maintenance is shown as an alert instead of a view; during
				// maintenance the view is still built.
				if (!mGachaList.Status.IsMaintenance && mGachaList.IsEmpty) {
					Alert.Create (CameraHelper.AlertLayer, "ガチャ", "現在ガチャが開催されていません。マスター設定を確認してください。", null, "閉じる", "sfx_sys005");
				} else {
					AddTopView ();
					ShowLiliaNavPanelIfRequired (LiliaStatusBit.LILIA_GACHA, null);
				}
			});
		}
		
		/// <summary>
		/// Called from the fetch error alert; it restarts with the appear or update task, chosen by
		/// mIsCompletedAppearTask.
		/// </summary>
		private void Retry ()
		{
			StopAppearTask ();
			ReadyToContent ();
		}

		// AsyncTask
		private void StartAppearTask (Action completeCallback)
		{
			// The success path unlocks in ReadyToContent's callback, and the fetch error path
			// unlocks in RetrieveGachaList.
			MainScene.Instance.Lock (true);
			StopAppearTask ();

			if (mIsCompletedAppearTask) {
				mAppearTask = CreateUpdateTask (completeCallback);
			} else {
				mAppearTask = CreateAppearTask (completeCallback);
			}
			UnityUtils.StartCoroutine (mAppearTask);
		}

		/// <summary>
		/// Each step starts after the previous one finishes, so the asset check, login bonus, news
		/// and SWF loading all finish before the list fetch. The FIRST_PLAY bundle is requested
		/// only while the first gacha is required.
		/// </summary>
		private Routine CreateAppearTask (Action completeCallback)
		{
			return Routine.Serial (
				CheckAssetLastModified (),
				CheckLoginBonus (),
				CheckNews (LiliaNavHelper.IsCompletedAt (LiliaStatusBit.LILIA_GACHA)),
				LoadSwfBundles (LinkageSWF.GACHA, FirstPlayHelper.RequiredFirstGacha ? LinkageSWF.FIRST_PLAY : null),
				Routine.Func (delegate {
					// The first-play flow builds a local list, pushes one premium draw of its
					// first entry without confirmation (validation returns true in this mode), and
					// stops this task before the server fetch.
					if (FirstPlayHelper.RequiredFirstGacha) {
						mGachaList = ImmutableGachaListModel.CreateFirstPlayGachaList ();
						PushPremiumViewController (mGachaList [ 0 ], 1, false);
						StopAppearTask ();
					}
				}),
				RetrieveGachaList (),
				Routine.Func (delegate {
					mIsCompletedAppearTask = true;
					completeCallback ();
				})
			);
		}

		/// <summary>
		/// Used after the full task has completed: it refetches only the gacha list before calling
		/// back.
		/// </summary>
		private Routine CreateUpdateTask (Action completeCallback)
		{
			return Routine.Serial (
				RetrieveGachaList (),
				Routine.Func (delegate {
					mIsCompletedAppearTask = true;
					completeCallback ();
				})
			);
		}

		/// <summary>
		/// Bridges the callback-based cache into a coroutine by yielding a frame at a time until
		/// the success callback clears retrieving. On error the flag is never cleared, so the
		/// enumerator keeps yielding; the alert's Retry starts a new task.
		/// </summary>
		private IEnumerator RetrieveGachaList ()
		{
			bool retrieving = true;
			GachaListAPICache apiCache = new GachaListAPICache ();
			apiCache.Retrieve (delegate(MutableGachaListModel list) {
				mGachaList = list;
				retrieving = false;
			}, delegate(APIError apiError) {
				// Unlocks before the alert, since StartAppearTask locked the scene; whichever
				// button closes the alert calls Retry, which locks again.
				MainScene.Instance.Unlock ();
				AlertsFactory.CreateAPIError(CameraHelper.AlertLayer, apiError, delegate(IAlert alert, int index) {
					Retry();
				}, "閉じる");
			});
			while (retrieving) {
				yield return null;
			}
		}

		// gacha top view
		private void AddTopView ()
		{
			// Removing the previous view first keeps repeated appearances from stacking two top
			// views.
			RemoveTopView ();
			mTopView_mc = new GachaTopView (mGachaList, delegate(ImmutableGachaModel gacha, int times) {
				ExecGacha (gacha, times);
			}, delegate (ImmutableGachaModel gacha) {
				PresentDetailViewController (gacha);
			}, delegate (ImmutableGachaModel gacha) {
				ShowBingoStatus (gacha);
			}, delegate {
				PresentLawViewController ();
			});
			mView_mc.addChild (mTopView_mc);
			// The first header button opens the purchase modal. The second expands box slots and
			// then reconnects PvP whatever the result.
			mTopView_mc.SetHeaderButtonCallbacks (delegate {
				PresentModalPurchaseController (false, true, null);
			}, delegate {
				UseAddMaxBoxSlot (null, delegate(bool success) {
					ConnectPvP ();
				});
			});
			UpdateStartPieceSaleDisplay ();
		}

		private void UpdateStartPieceSaleDisplay ()
		{
			// The user data event can fire while no top view exists, so a missing view is skipped.
			if (mTopView_mc == null) {
				return;
			}
			mTopView_mc.UpdateStarPieceSaleEnabled ();
		}

		private void RemoveTopView ()
		{
			if (mTopView_mc != null) {
				mTopView_mc.Destroy ();
				mView_mc.removeChild (mTopView_mc);
				mTopView_mc = null;
			}
		}

		private void ExecGacha (ImmutableGachaModel gacha, int times)
		{
			// PvP is disconnected before a draw; paths such as a refused premium confirmation call
			// ConnectPvP again.
			DisconnectPvP ();
			switch (gacha.Type) {
			case GachaType.PREMIUM: 
				PushPremiumViewController (gacha, times, true);
				break;
			case GachaType.GOLD:
				PushGoldViewController (gacha, times);
				break;
			default:
				UnityEngine.Debug.LogError ("Invalid content in gacha top.\n");
				break;
			}
		}

		private void PresentDetailViewController (ImmutableGachaModel gache)
		{
			PresentModalWebViewController (CameraHelper.ModalLayer, Content.WEBVIEW_GACHA_DETAIL, gache.DescriptionURL, null);
		}

		private void PresentLawViewController ()
		{
			PresentModalWebViewController (CameraHelper.ModalLayer, Content.WEBVIEW_LAW, null, null);
		}

		// bingo
		private void ShowBingoStatus (ImmutableGachaModel gacha)
		{
			MainScene.Instance.Lock (true);
			var api = new GachaBingoStatusAPI (UserManager.Instance.Session);
			api.RegisterCallback ((sender, result) => {
				MainScene.Instance.Unlock ();
				var controller = new GachaBingoViewController (CameraHelper.ModalLayer, result, null);
				controller.Appear (true);
			}, (sender, apiError) => {
				MainScene.Instance.Unlock ();
				FailGacha (apiError);
			});
			api.Send (gacha.Id);
		}
		
		// premium
		private void PushPremiumViewController (ImmutableGachaModel gacha, int times, bool confirm)
		{
			// Validation may show its own dialog and return false; the box slot dialog re-enters
			// here with confirm true after it succeeds.
			if (!ValidatePremiumGacha (gacha, times)) {
				return;
			}
			// With confirm, a positive answer calls this method again with confirm false, which
			// validates again before pushing.
			if (confirm) {
				ConfirmPremiumGacha (gacha.IsLiliaGacha, gacha.GetRequiredStarPiece (times), delegate(bool isPositive) {
					if (isPositive) {
						PushPremiumViewController (gacha, times, false);
					} else {
						ConnectPvP ();
					}
				});
			} else {
				// FailGacha is the error callback, so a failed draw pops back here. The GACHA_LIST
				// and VC_ITEM_LIST cache entries are cleared before the push, so they are fetched
				// again afterwards.
				PremiumViewController controller = new PremiumViewController (mContainer_mc, gacha, times, FailGacha);
				ClearAPICaches ();
				NavigationController.PushViewController (controller);
			}
		}

		// gold
		private void PushGoldViewController (ImmutableGachaModel gacha, int times)
		{
			if (!ValidateGoldGacha (gacha, times)) {
				return;
			}
			// Gold draws always ask for confirmation; on a positive answer the controller is
			// pushed without validating again.
			ConfirmGoldGacha (gacha.GetRequiredGold (times), delegate(bool isPositive) {
				if (isPositive) {
					GoldViewController controller = new GoldViewController (mContainer_mc, gacha, times, FailGacha);
					ClearAPICaches ();
					NavigationController.PushViewController (controller);
				}
			});
		}

		private void FailGacha (APIError apiError)
		{
			// An invalid-class error clears the completion flag, so the next appearance runs the
			// full appear task; every error then pops to the top screen.
			if (apiError.Status == APIStatus.ERRORS_GACHA_INVALIDCLASS) {
				mIsCompletedAppearTask = false;
			}
			NavigationController.PopToTopViewController ();
		}

		private void ClearAPICaches ()
		{
			APICacheTable.Unset ("GACHA_LIST");
			APICacheTable.Unset ("VC_ITEM_LIST");
		}

		private void ConfirmPremiumGacha (bool isLiliaGacha, int requireStarPieces, Action<bool> callback)
		{
			AlertsFactory.CreateConfirmPremiumGacha (CameraHelper.AlertLayer, isLiliaGacha, requireStarPieces, delegate(IAlert alert, int index) {
				callback (alert.IsSelectPositive);
			});
		}
		
		private void ConfirmGoldGacha (int requireStarPieces, Action<bool> callback)
		{
			AlertsFactory.CreateConfirmGoldGacha (CameraHelper.AlertLayer, requireStarPieces, delegate(IAlert alert, int index) {
				callback (alert.IsSelectPositive);
			});
		}

		private bool ValidatePremiumGacha (ImmutableGachaModel gacha, int times)
		{
			if (FirstPlayHelper.RequiredFirstGacha) {
				return true;
			}
			int requireStarPieces = gacha.GetRequiredStarPiece (times);
			// A free 11-draw is validated against a requirement of 0 star pieces, whatever
			// GetRequiredStarPiece returns.
			if (times == 11 && gacha.IsFreeNow_11) {
				requireStarPieces = 0;
			}

			GachaDisableReason reason = GachaValidator.ValidatePremium (requireStarPieces);
			switch (reason) {
			// For a full box, a successful slot dialog restarts the draw with confirmation;
			// otherwise PvP reconnects. Either way this call returns false.
			case GachaDisableReason.MAX_BOX_SLOT:
				ConfirmMaxBoxSlot (delegate(bool success) {
					if (success) {
						PushPremiumViewController (gacha, times, true);
					} else {
						ConnectPvP ();
					}
				}, null);
				break;
			case GachaDisableReason.SHORT_STARPIECE:
				// The shortfall is shown in the alert: for example, 30 required with 25 VC gives
				// 5. The positive button opens the purchase modal.
				int lack = requireStarPieces - UserManager.Instance.User.VC;
				AlertsFactory.CreateShortStarPiece (CameraHelper.AlertLayer, lack, delegate(IAlert alert, int index) {
					if (alert.IsSelectPositive) {
						PresentModalPurchaseController (false, true, null);
					} else {
						ConnectPvP ();
					}
				});
				break;
			}
			// Only OK lets the caller continue; any other reason, including ones without a dialog
			// here, stops the draw.
			return reason == GachaDisableReason.OK;
		}

		private bool ValidateGoldGacha (ImmutableGachaModel gacha, int times)
		{
			int requireGold = gacha.GetRequiredGold (times);

			GachaDisableReason reason = GachaValidator.ValidateGold (requireGold);
			switch (reason) {
			case GachaDisableReason.MAX_BOX_SLOT:
				ConfirmMaxBoxSlot (delegate(bool success) {
					if (success) {
						PushGoldViewController (gacha, times);
					} else {
						ConnectPvP ();
					}
				}, null);
				break;
			case GachaDisableReason.SHORT_GOLD:
				// For example, 1000 required with 700 gold gives 300. PvP reconnects before the
				// optional jump to the card box sale screen.
				long lack = requireGold - UserManager.Instance.User.Gold;
				AlertsFactory.CreateShortGold (CameraHelper.AlertLayer, lack, delegate(IAlert alert, int index) {
					ConnectPvP ();
					if (alert.IsSelectPositive) {
						TabBarController.Select (TabContent.CARD_BOX, Content.CARD_BOX_SALE);
					}
				});
				break;
			}
			return reason == GachaDisableReason.OK;
		}

		private void OnUserDataUpdated (object sender, UserDataUpdateEventArgs args)
		{
			// Only purchase syncs matter here: caches are cleared, the new sale list is merged
			// into the current list, and the header sale display is refreshed.
			if (args.PurchaseSyncData != null) {
				ClearAPICaches ();
				ImmutablePurchaseSaleListModel newSaleList = args.PurchaseSyncData.NewSaleList;
				mGachaList.ChangePurchaseSaleList (newSaleList);
				UpdateStartPieceSaleDisplay ();
			}
		}
	} // GachaTopViewController
} // BraleZo.ReversiD.Main.Controllers.Gacha
