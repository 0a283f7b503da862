/*
 * Drives start-up of the main scene. Appear fetches user data, retrying through an error alert,
 * and starts the menu highlight scheduler. It then either runs the device-change web flow or
 * checks first-play steps in order: intro, first play, tribe test, how-to-battle. When none of
 * these apply, it loads the main swf bundles, creates the card detail controller and may run the
 * purchase recovery check. CompleteInitialize then builds the tab bar and PvP ready controllers
 * and calls the init callback. The scene is locked while work is pending and unlocked before
 * user-facing flows. Destroy tears down the scheduler, push notifications, the tab bar and the PvP
 * ready controller.
 */
using System;
using pumpkin.display;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD;
using BraleZo.ReversiD.Main.Helpers;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Main.Views;
using BraleZo.ReversiD.Main.Controllers.Gacha;
using BraleZo.ReversiD.Main.Controllers.PvPBattle;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Alerts;
using BraleZo.ReversiD.Main.Controllers.Intro;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Main.Controllers.TribeTest;
using BraleZo.ReversiD.Bridge;
using BraleZo.ReversiD.Services;
using BraleZo.ReversiD.Views;

namespace BraleZo.ReversiD.Main.Controllers
{
    public class RootViewController : AppViewController
    {
		private Action mInitCallback;
		private PushNotificationController mPushNotificationController;
		private BackgroundView mTransparentBg_mc;
		/// <summary>
		/// Static, so it is shared by all instances: once one recovery check finishes, later
		/// instances skip the check for the rest of the run.
		/// </summary>
		static bool mAlreadyPurchaseRevoceryChecked = false;
		public bool Inited { get; private set; }

		/// <summary>
		/// Reports UNKNOWN until CreateViewControllers has built the tab bar.
		/// </summary>
		public TabContent SelectedTabContent { get { 
				if (TabBarController == null) {
					return TabContent.UNKNOWN;
				} else {
					return TabBarController.TabBar.SelectedTabContent; 
				}
			}
		}

		public PvPReadyNavigationController PvPReadyNavigationController { get; private set; }

		public RootViewController(DisplayObjectContainer container, Action initCallback) : base(container)
        {
			mInitCallback = initCallback;
			CreatePushNotificationController();
        }

		public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
 		{
            // Always appears without animation, whatever the caller passes.
            base.Appear(false, destinationContent, navigationOptions);

			RetrieveUserData(() => {

				MenuHighlightScheduler.Run();

				// A pending device-change flow takes priority over all first-play checks.
				if (ApplicationSettings.IsStartedChangeDeviceFlow == true) {
					CreateChangeDeviceFlow();
				} else {
					CheckFirstPlayStatus();
				}
			});
		}

		public override void Disappear (bool animated)
		{
			base.Disappear (animated);
		}

		public override void Destroy ()
		{
			MenuHighlightScheduler.Stop();
			DestroyPushNotificationController();
			DestroyTabBarController();
			
			DestroyPvPReadyController();

			base.Destroy();
		}

		private void CreateChangeDeviceFlow()
		{
			MainScene.Instance.Unlock();
			var container = CameraHelper.ModalLayer;
			int param = 101; //引き継ぎコード登録
			PresentModalWebViewController(container, (Content)param, null, (object p) => {
				ApplicationSettings.IsStartedChangeDeviceFlow = false;
				// Clearing the flag before returning to the title means the next start takes the
				// normal path.
				MainScene.Instance.BackToTitle(TabContent.PVP_BATTLE, false);
			});
		}

		/// <summary>
		/// The checks run in priority order and only one branch runs per call. A deck returned by
		/// the tribe test is passed through so how-to-battle can use it without fetching.
		/// </summary>
		private void CheckFirstPlayStatus(ICardDeck deck = null) {
			if (FirstPlayHelper.RequiredIntro) {
				StartIntro();
			} else if (FirstPlayHelper.RequiredFirstPlay) {
				MoveToFirstPlay();
			} else if (FirstPlayHelper.RequiredTribeTest) {
				StartTribeTest();
			} else if (FirstPlayHelper.RequiredHowToBattle) {
				MoveToHowToBattle(deck);
			} else {
				// The bundles must finish loading before the card detail controller is created and
				// initialization continues.
				UnityUtils.StartCoroutine(Routine.Serial(
					LoadSwfBundles(new [] {
						LinkageSWF.COMMON_SKILL,
						LinkageSWF.MAIN_NUMBERS,
						LinkageSWF.MAIN_PIECE,
						LinkageSWF.MAIN_ASSETS,
						LinkageSWF.DECK,
						LinkageSWF.PVP_READY,
						LinkageSWF.CHARACTER,
						LinkageSWF.FRIEND,
						LinkageSWF.CARD_DETAIL,
						LinkageSWF.CARD_DETAIL_BG,
						LinkageSWF.TAB_BAR,
						LinkageSWF.COMMON_NUMBER,
						LinkageSWF.COMMON_SKILL_ICON,
						LinkageSWF.EMBED_DOWNLOAD_HINT,
						LinkageSWF.COMMON_ICON,
						LinkageSWF.COMMON_PARTICLES,
					}),
					Routine.Func( () => {
						CardDetailViewController.Create();
						CheckFirstLoginBonusIfRequired();
					})
				));
			}
		}

		void RetrieveUserData(Action successCallback) {
			MainScene.Instance.Lock(true);
			// On error the lock is released so the alert can be used. Closing the alert retries
			// the whole fetch, with no limit on the count.
			UserManager.Instance.RetrieveUserData((APIError apiError) => {
				if (apiError != null) {
					MainScene.Instance.Unlock();
					AlertsFactory.CreateAPIError(CameraHelper.AlertLayer, apiError, (IAlert alert, int index) => {
						RetrieveUserData(successCallback);
					}, "閉じる");
				} else {
					successCallback();
				}
			});
		}

		void CreateViewControllers() {

			// The start tab defaults from settings. A pending first gacha overrides it; otherwise
			// a return from battle picks the tab and content by battle kind.
			TabContent toTab = ApplicationSettings.StartedTabContent;
			Content content = Content.UNKNOWN;
			NavigationOptions navigationOptions = null;

			if(FirstPlayHelper.RequiredFirstGacha) {
				toTab = TabContent.GACHA;
			} else if (BattleNavigationHelper.ToMain != BattleToMain.UNKNOWN) {

				switch (BattleNavigationHelper.ToMain) {
				case BattleToMain.CLASS_MATCH:
					toTab = TabContent.PVP_BATTLE;
					content = Content.CLASS_MATCH_TOP;
					break;
				case BattleToMain.PRACTICE_TOP:
					toTab = TabContent.PVP_BATTLE;
					content = Content.PRACTICE_BATTLE_TOP;
					break;
				case BattleToMain.QUEST:
					toTab = TabContent.PVP_BATTLE;
					content = Content.QUEST_AREA;

					navigationOptions = new NavigationOptions();
					navigationOptions.BattleAreaJustBefore = BattleNavigationHelper.BattleAreaJustBefore;
					// BattleId is null when no battle area was recorded just before.
					navigationOptions.BattleId = navigationOptions.BattleAreaJustBefore != null ? navigationOptions.BattleAreaJustBefore.Id : null;
					navigationOptions.WasQuestWinJustBefore = MainBattleBridge.QuestResult == BattleResult.WIN;
					break;
				case BattleToMain.VS_CPU_EVENT:
					toTab = TabContent.PVP_BATTLE;
					content = Content.VS_CPU_TOP;

					navigationOptions = new NavigationOptions();
					navigationOptions.BattleAreaJustBefore = BattleNavigationHelper.BattleAreaJustBefore;
					navigationOptions.BattleId = navigationOptions.BattleAreaJustBefore != null ? navigationOptions.BattleAreaJustBefore.Id : null;
					break;
				case BattleToMain.PVP_COLOSSEUM:
                case BattleToMain.PVP_CUP:
                case BattleToMain.PVP_BWMATCH:
					toTab = TabContent.PVP_BATTLE;
					content = Content.VS_PLAYER_TOP;

					navigationOptions = new NavigationOptions();
					navigationOptions.BattleAreaJustBefore = BattleNavigationHelper.BattleAreaJustBefore;
					navigationOptions.BattleId = navigationOptions.BattleAreaJustBefore != null ? navigationOptions.BattleAreaJustBefore.Id : null;
					break;
				default:
					toTab = TabContent.PVP_BATTLE;
					content = Content.BATTLE_TOP;
					break;
				}
			} 
			// The battle-return state is cleared once it has been read, so it is used by only this
			// build.
			BattleNavigationHelper.ResetBattleJustBefore();

			// Whatever tab was used this time, the stored start tab is reset to PvP battle for
			// later starts.
			ApplicationSettings.StartedTabContent = TabContent.PVP_BATTLE;

			TabBarController = new MainTabBarController(mView_mc, toTab);
			PvPReadyNavigationController = new PvPReadyNavigationController(CameraHelper.PvPReadyLayer, TabBarController);
			PvPReadyNavigationController.Appear(false);
			PvPReadyNavigationController.Disappear(false);
			TabBarController.Appear(false, content, navigationOptions);

			// For the first gacha, the tab bar and profile header are hidden and the scene is left
			// locked; nothing in this class releases that lock.
			if (FirstPlayHelper.RequiredFirstGacha) {
				MainScene.Instance.Lock(true);
				TabBarController.TabBar.Hidden = true;
				TabBarController.ActiveProfileHeader(false, false);
			}
		}

		private void CreatePushNotificationController() {
			mPushNotificationController = new PushNotificationController(mView_mc);
			mPushNotificationController.Appear(false);
		}

		void DestroyTabBarController() {
			if (TabBarController != null) {
				TabBarController.Destroy();
				TabBarController = null;
			}
		}

		void DestroyPvPReadyController() {
			if (PvPReadyNavigationController != null) {
				PvPReadyNavigationController.Destroy();
				PvPReadyNavigationController = null;
			}
		}

		void DestroyPushNotificationController() {

			if (mPushNotificationController != null) {
				mPushNotificationController.Destroy();
				mPushNotificationController = null;
			}
		}

		void CheckFirstLoginBonusIfRequired() {
			// This lock is released by CompleteInitialize on both paths, directly or after the
			// recovery check's callback.
			MainScene.Instance.Lock(true);
			// The recovery check runs only once first play is completed and no check has finished
			// yet in this run.
			if (FirstPlayHelper.Completed == true && mAlreadyPurchaseRevoceryChecked == false) {
				StartPurchaseRecoveryCheck();
			} else {
				CompleteInitialize();
			}
		}

		void StartPurchaseRecoveryCheck() {

			PurchaseRecoveryCheckController controller = null;
			controller = new PurchaseRecoveryCheckController(CameraHelper.AlertLayer, false, false, (bool isRecoveryed) => {
				controller.Destroy();
				controller = null;
				mAlreadyPurchaseRevoceryChecked = true;
				CompleteInitialize();
			});
			controller.Appear();
		}

		void CompleteInitialize() {
			// Inited is set before the view controllers are built and before the init callback
			// runs.
			Inited = true;
			MainScene.Instance.Unlock();

			CreateViewControllers();

			if(mInitCallback != null) {
				mInitCallback();
			}
		}

		void StartIntro() {
			MainScene.Instance.Unlock();
			// Whether or not the intro is skipped, it continues to first play.
			IntroViewController.Create(mView_mc, (bool skipped) => {
				MoveToFirstPlay();	
			});
		}

		void StartTribeTest() {
			MainScene.Instance.Unlock();

			TribeTestNavigationController controller = null;
			// The controller destroys itself on finish, then the first-play checks run again with
			// the deck it produced.
			controller = new TribeTestNavigationController(mView_mc, (ICardDeck deck) => {
				controller.Destroy();
				controller = null;
				CheckFirstPlayStatus(deck);
			});

			controller.Appear(true);
		}


		void MoveToFirstPlay() {
			BattleNavigationHelper.MoveToFirstPlay();
		}

		void MoveToHowToBattle(ICardDeck deck = null) {
			// Without a deck, it fetches one with BattleDeckAPI (sending 1) and calls itself again
			// with the result. The retry alert calls it with no deck, so the fetch repeats.
			if (deck == null) {
				MainScene.Instance.Lock(true);
				var api = new BattleDeckAPI(UserManager.Instance.Session);
				api.RegisterCallback((AppAPI sender, CardDeckModel detailDeck) => {
					MoveToHowToBattle(detailDeck);
				}, (AppAPI sender, APIError apiError) => {
					AlertsFactory.CreateAPIError(CameraHelper.AlertLayer, apiError, (IAlert alert, int index) => {
						MoveToHowToBattle();
					}, "リトライ");
				});
				api.Send(1);
			} else {
				BattleNavigationHelper.MoveToHowToBattle(deck);
			}
		}
    }
}
