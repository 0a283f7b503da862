/*
 * Runs the class match top screen: each Appear locks the scene and runs a serial chain that loads
 * the SWF bundles, fetches class match info, shows any pending result messages, and finally
 * unlocks and builds the views. The fetched info is cached in mClassMatchInfo and reused by every
 * later action. Starting a match and editing a deck first check that this info is for the current
 * date by APIClock. Disappear and Destroy tear down the season report menu, the PvP ready event
 * handler and the views. Starting a match checks stamina, then either enters ready matching or
 * calls ConnectPvP.
 */
using System.Collections;
using BraleZo.ReversiD.Alerts;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Main.Events;
using BraleZo.ReversiD.Main.Helpers;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Main.Notifications;
using BraleZo.ReversiD.Main.Views;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Utils;
using pumpkin.display;
using pumpkin.events;
using UnityEngine;
using BraleZo.ReversiD.Common;

namespace BraleZo.ReversiD.Main.Controllers.Battle
{
	/// <summary>
	///     クラスマッチ TOP画面
	/// </summary>
	public class ClassMatchTopViewController : AppViewController
	{
		/// <summary>
		/// Null until the first successful fetch; once set, RetrieveClassMatchInfo skips the API on
		/// later appears, so the same info backs every rebuild of the views.
		/// </summary>
		private ImmutableClassMatchInfoModel mClassMatchInfo;
		/// <summary>
		/// Bonuses that were active when AddViews last ran, built from the cached info at
		/// APIClock's current time; shared by the top view, the stamina calculation and the ready
		/// info.
		/// </summary>
		private ImmutableBonusListModel mActiveBonusList;
		/// <summary>
		/// Result messages taken from the fetched info; PresentResultMessages sets this to null
		/// after they are shown, so they appear only once per fetch.
		/// </summary>
		private ResultMessageListModel mMessageList;
		private readonly Rect mContentRect;
		private ClassMatchTopView mTopView_mc;
		/// <summary>
		/// At most one season report menu exists, because PresentSeasonReportMenuViewController
		/// destroys any previous one before creating a new one.
		/// </summary>
		private SeasonReportMenuViewController mSeasonReportMenuViewController;

		public ClassMatchTopViewController(DisplayObjectContainer container) : base(container)
		{
			Content = Content.CLASS_MATCH_TOP;
			Title = "クラスマッチ";
			// Content area excluding the profile header and navigation bar; it is handed to the
			// top view as its layout rect.
			mContentRect = LayoutUtils.RECT_EXCLUDE_PROFILE_HEADER_NAV_BAR;
		}

		public override bool ProfileHeaderHidden()
		{
			return false;
		}

		public override NavigationBarStyle PreferredNavigationBarStyle()
		{
			return NavigationBarStyle.BLUE;
		}

		public override NavigationBarTitleIcon PreferredNavigationBarTitleIcon()
		{
			return NavigationBarTitleIcon.CLASS_MATCH;
		}

		public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
		{
			base.Appear(animated, destinationContent, navigationOptions);

			if (NavigationController != null)
			{
				// 詳細ボタンを表示
				var item = new NavigationBarRightItemDetail(() => PresentDetailWebViewController());
				NavigationController.NavigationBar.SetRightItem(item);
			}

			// Runs after base.Appear and the detail button setup, so the navigation bar is already
			// configured while assets and info load.
			StartAppearTask();
		}

		public override void Disappear(bool animated)
		{
			DestroySeasonReportMenuViewController();
			UnregisterPvpReadyEvents();

			// Removes the detail button that Appear set on the shared navigation bar.
			NavigationController.NavigationBar.SetRightItem(null);
			RemoveViews();
			base.Disappear(animated);
		}

		public override void Destroy()
		{
			DestroySeasonReportMenuViewController();
			UnregisterPvpReadyEvents();

			RemoveViews();
			base.Destroy();
		}

		protected void StartAppearTask()
		{
			// The scene stays locked for the whole chain; the final step unlocks it, or
			// ShowAPIErrorAlert does if the info request fails.
			MainScene.Instance.Lock();
			// Routine.Serial runs each step to completion before the next, so AddViews never runs
			// before mClassMatchInfo is set and the messages are dismissed.
			mAppearTask = Routine.Serial(
				LoadSwfBundles(
					LinkageSWF.CLASSMATCH,
					LinkageSWF.CLASSMATCH_INFO_PLATE,
					LinkageSWF.COMMON_CLASSMATCH_PLATE),
				RetrieveClassMatchInfo(),
				PresentResultMessages(),
				Routine.Func(() =>
				{
					MainScene.Instance.Unlock();
					AddViews();
				}));

			UnityUtils.StartCoroutine(mAppearTask);
		}




		#region View関連

		private void AddViews()
		{
			// Clearing first lets AddViews run again, for example after the deck editor closes,
			// without stacking duplicate views or bonus plates.
			RemoveViews();

			// The bonus list is rebuilt on every AddViews, so bonuses that expired while the deck
			// editor was open drop out of the rebuilt screen.
			mActiveBonusList = mClassMatchInfo.ClassMatchBonus.CreateNewList(APIClock.Instance.Now);
			AddBonusPlateToNavigationBar(mActiveBonusList.List);
			AddTopView();

			if (LiliaNavHelper.IsValidUser)
				ShowLiliaNavPanelIfRequired(LiliaStatusBit.CLASSMATCH);
		}

		private void AddTopView()
		{
			// The top view is offset by the bonus plate height, or by 0 when no plate view exists.
			var bonusPlateHeight = mBonusPlateView_mc != null ? mBonusPlateView_mc.BaseHeight : 0;
			mTopView_mc = new ClassMatchTopView(
				bonusPlateHeight,
				mContentRect,
				mClassMatchInfo,
				mActiveBonusList,
				() => StartClassMatch(),
				() => PresentModalEditDeckView(),
				() => this.RetrieveSeasonReport(),
				() => this.PushRankingViewController());
			// Index 0 places the top view beneath the other children already in mView_mc.
			mView_mc.addChildAt(mTopView_mc, 0);
		}

		private void RemoveViews()
		{
			RemoveTopView();
			RemoveBonusPlateFromNavigationBar();
		}

		private void RemoveTopView()
		{
			if (mTopView_mc != null)
			{
				mTopView_mc.Destroy();
				mView_mc.removeChild(mTopView_mc);
				mTopView_mc = null;
			}
		}

		#endregion




		#region 画面イベント

		private void StartClassMatch()
		{
			// Stale info means the date has changed since the fetch; closing the alert pops back
			// to the top view controller instead of starting.
			if (!mClassMatchInfo.IsSameDate(APIClock.Instance.Now))
			{
				Alert.Create(CameraHelper.AlertLayer, "クラスマッチ", "クラスマッチの情報が古いため、開始できません。",
					(sender, index) => NavigationController.PopToTopViewController(Content.UNKNOWN),
					"閉じる");
				return;
			}

			// Required stamina is derived from the base class match stamina adjusted by the
			// currently active bonuses.
			var requiredStamina = BonusHelper.GetRequiredStamina(mClassMatchInfo.ClassMatchStamina, mActiveBonusList);
			// BattleDisableReason.NONE starts ready matching; any other reason goes to ConnectPvP
			// instead.
			CheckCanPlayBattle(requiredStamina, (BattleDisableReason newReason) =>
			{
				if (newReason == BattleDisableReason.NONE)
				{
					StartReady();
				}
				else
				{
					ConnectPvP();
				}
			});
		}

		/// <summary>
		///     受付開始
		/// </summary>
		private void StartReady()
		{
			// The handler is registered before matching starts, so an incomplete deck reported
			// during ready is caught and routed to the deck editor.
			RegisterPvPReadyEvents();
			PvPReadyHelper.StartClassMatch(new ClassMatchReadyInfoModel(mClassMatchInfo, mActiveBonusList));
		}

		/// <summary>
		///     PvPREADYのイベントを登録
		/// </summary>
		private void RegisterPvPReadyEvents()
		{
			if (MainScene.Instance.PvPReadyNavigation == null) return;
			// Removing before adding keeps at most one subscription, even if StartReady is called
			// repeatedly.
			UnregisterPvpReadyEvents();
			MainScene.Instance.PvPReadyNavigation.EditIncompleteDeckEvent += OnPvPReadyStartEditDeckEvent;
		}

		private void UnregisterPvpReadyEvents()
		{
			if (MainScene.Instance.PvPReadyNavigation == null) return;
			MainScene.Instance.PvPReadyNavigation.EditIncompleteDeckEvent -= OnPvPReadyStartEditDeckEvent;
		}

		private void OnPvPReadyStartEditDeckEvent(object sender, PvPReadyEditIncmpleteDeckEvent args)
		{
			// The handler unsubscribes itself before opening the editor; the user must start
			// matching again after editing.
			UnregisterPvpReadyEvents();
			PresentModalEditDeckView(args.DeckNo);
		}

		/// <summary>
		/// Opened from the top view button with the default deck number 0, or from the ready event
		/// with the deck number it reports.
		/// </summary>
		private void PresentModalEditDeckView(int targetDeckNo = 0)
		{
			if (!mClassMatchInfo.IsSameDate(APIClock.Instance.Now))
			{
				Alert.Create(CameraHelper.AlertLayer, "クラスマッチ", "クラスマッチの情報が古いため、デッキ編成を行えません。", callback: null, closeLabel: "閉じる");
				return;
			}

			// Views are removed while the modal deck editor is shown and rebuilt by AddViews in
			// its close callback.
			RemoveViews();
			PresentEventDeckModalNavigationController(DeckType.CLASS_MATCH, targetDeckNo, null, true, true, _ => AddViews());
		}

		#endregion





		#region それ以外のViewController呼び出し

		/// <summary>
		///     今季の成績APを呼んで、終わったらシーズンの成績の一覧画面を表示する
		/// </summary>
		private void RetrieveSeasonReport()
		{
			// On success the scene is unlocked before the menu appears; on error ShowAPIErrorAlert
			// unlocks it and keeps this screen open.
			MainScene.Instance.Lock();
			var api = new ClassMatchSeasonReportAPI(UserManager.Instance.Session);
			api.RegisterCallback(
				(sender, seasonReportList) =>
				{
					MainScene.Instance.Unlock();
					this.PresentSeasonReportMenuViewController(seasonReportList);
				},
				(sender, apiError) =>
				{
					this.ShowAPIErrorAlert(apiError, false);
				});
			api.Send();
		}

		/// <summary>
		///     キャンセルできるシーズンの成績リスト画面を表示する
		///     （レポートにデータが無い場合はUIに反映される）
		/// </summary>
		/// <param name="seasonReportList">シーズンの成績リスト</param>
		private void PresentSeasonReportMenuViewController(ImmutableSeasonReportListModel seasonReportList)
		{
			DestroySeasonReportMenuViewController();

			// シーズンの成績リスト画面を表示する
			mSeasonReportMenuViewController = new SeasonReportMenuViewController(
				CameraHelper.ModalLayer,
				mClassMatchInfo.Status.SeasonReport,
				seasonReportList);
			mSeasonReportMenuViewController.CloseCallback = this.DestroySeasonReportMenuViewController;
			// Selecting a row pushes the detail screen for that row's report, then closes the
			// menu.
			mSeasonReportMenuViewController.SelectMenuCellCallback = (index, info) =>
			{
				this.PushSeasonReportDetailViewController(seasonReportList[index]);
				this.DestroySeasonReportMenuViewController();
			};
			mSeasonReportMenuViewController.Appear(true);
		}

		/// <summary>
		///     シーズンの成績リスト画面の保持オブジェクトを破棄する
		/// </summary>
		private void DestroySeasonReportMenuViewController()
		{
			if (null != mSeasonReportMenuViewController)
			{
				mSeasonReportMenuViewController.Disappear(false);
				mSeasonReportMenuViewController.Destroy();
				mSeasonReportMenuViewController = null;
			}
		}

		/// <summary>
		///     シーズンの成績詳細を表示する
		/// </summary>
		/// <param name="seasonReport">シーズンの成績</param>
		private void PushSeasonReportDetailViewController(ISeasonReport seasonReport)
		{
			var controller = new SeasonReportDetailViewController(
				this.mContainer_mc,
				seasonReport);
			NavigationController.PushViewController(controller);
		}

		/// <summary>
		///     クラスマッチ情報を取得する（取得済みでなければAPIで取得）
		/// </summary>
		/// <returns></returns>
		private IEnumerator RetrieveClassMatchInfo()
		{
			// Returns immediately when info is already cached, so no lock is taken and no request
			// is sent.
			if (mClassMatchInfo != null) yield break;
			MainScene.Instance.Lock();

			var api = new ClassMatchInfoAPI(UserManager.Instance.Session);
			api.RegisterCallback(
				(sender, classMatchInfo) =>
				{
					mClassMatchInfo = classMatchInfo;
					mMessageList = mClassMatchInfo.ResultMessageList;
					// The stock reward and season end time are copied into the local notification
					// singletons on every fetch.
					LocalNotification<ClassMatchStockMaxNotification>.Instance.StockReward = mClassMatchInfo.StockReward;
					LocalNotification<ClassMatchSeasonNotification>.Instance.SeasonBattleToTime = mClassMatchInfo.Status.SeasonReport.SeasonBattleToTime;
				},
				(sender, apiError) =>
				{
					ShowAPIErrorAlert(apiError, true);
				});
			api.Send();
			while (mClassMatchInfo == null) yield return null;

			// The user's class match status is refreshed from the fetched info after every
			// successful request.
			UserManager.Instance.ChangeClassMatchStatus(mClassMatchInfo.Status);
		}

		private void PresentDetailWebViewController()
		{
			PresentModalWebViewController(CameraHelper.ModalLayer, Content.WEBVIEW_ABOUT_CLASSMATCH);
		}

		/// <summary>
		///     クラスマッチキャンセルなどのメッセージの表示
		/// </summary>
		/// <returns></returns>
		private IEnumerator PresentResultMessages()
		{
			// Skips the step when there are no messages or they were already shown.
			if (mMessageList == null || mMessageList.IsEmptyMessage)
				yield break;

			var wating = true;
			// The callback re-locks the scene before releasing the wait, so it stays locked until
			// the chain's final step unlocks it.
			ResultMessagesViewController.Create(mMessageList, _ =>
			{
				mMessageList = null;
				MainScene.Instance.Lock();
				wating = false;
			});
			while (wating) yield return null;
		}

		/// <summary>
		///     クラスマッチランキング画面への遷移
		/// </summary>
		private void PushRankingViewController()
		{
			var controller = new ClassMatchRankingViewController(mContainer_mc, mClassMatchInfo.Status.SeasonReport);
			NavigationController.PushViewController(controller);
		}

		/// <summary>
		/// popViewController is true only for the info fetch, because the screen cannot be built
		/// without that info.
		/// </summary>
		private void ShowAPIErrorAlert(APIError apiError, bool popViewController)
		{
			MainScene.Instance.Unlock();
			AlertsFactory.CreateAPIError(CameraHelper.AlertLayer, apiError, (alert, index) =>
			{
				if (popViewController)
				{
					NavigationController.PopViewController();
				}
			}, "閉じる");
		}

		#endregion
	}
}
