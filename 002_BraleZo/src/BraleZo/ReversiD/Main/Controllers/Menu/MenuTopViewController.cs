/*
 * Root screen of the menu tab, which shows a scrollable top view with a banner and routes to each
 * menu item. Every Appear, and every pick in the top view, passes through ReadyToContent. That
 * method records the destination and runs a one-time appear task (asset check, login bonus, news,
 * SWF bundle load) under a scene lock, then connects PvP and switches on the destination in
 * MoveToContent. A destination either rebuilds the top view, pushes a screen onto the navigation
 * stack, presents a modal or web view, or opens an external app or URL. The scroll offset is saved
 * on Disappear and restored when the top view is rebuilt.
 */
using System;
using BraleZo.ReversiD.Main.Controllers.Friend;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Main.Events;
using BraleZo.ReversiD.Main.Helpers;
using BraleZo.ReversiD.Main.Views;
using BraleZo.ReversiD.Main.Views.Menu;
using BraleZo.ReversiD.Views;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Alerts;
using BraleZo.ReversiD.Logger;
using BraleZo.ReversiD.Prefs;
using pumpkin.display;

namespace BraleZo.ReversiD.Main.Controllers.Menu {
	public class MenuTopViewController : AppViewController {

		private MenuTopView mTopView_mc;

		/// <summary>
		/// Passed to ScrollTo whenever the top view is built; it holds float.MaxValue until the
		/// first Disappear stores a real offset.
		/// </summary>
		private float  mScrollY = float.MaxValue;
		/// <summary>
		/// Set once the appear task finishes, so later ReadyToContent calls skip the task and run
		/// their callback at once.
		/// </summary>
		private bool   mIsCompletedAppearTask;
		/// <summary>
		/// Chosen once, at construction, from the user's join time and the API clock; both the top
		/// view and the banner web view use it.
		/// </summary>
		private ImmutableMenuTopBannerModel mCurrentDisplayBanner;

		public MenuTopViewController(DisplayObjectContainer container) : base(container) {
			Content = Content.MENU_TOP;

			Title = "メニュー";

			mCurrentDisplayBanner = StaticData.Instance.MenuTopBannerList.GetCurrentBanner(UserManager.Instance.User.JoinTime, APIClock.Instance.Now);

			UserManager.Instance.UpdateUserDataEvent += OnUpdateUserData;
		}

		public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null) {
			base.Appear(animated, destinationContent, navigationOptions);

			// Removing before adding prevents a second subscription on top of the one made in the
			// constructor, which would make the handler run twice per event.
			UserManager.Instance.UpdateUserDataEvent -= OnUpdateUserData;
			UserManager.Instance.UpdateUserDataEvent += OnUpdateUserData;

			// A destination passed by the caller wins; otherwise the screen's own MENU_TOP
			// applies. For example, Appear with FRIEND_LIST pushes the friend list after the task,
			// and no destination rebuilds the top view.
			Content content = (destinationContent != Content.UNKNOWN)? destinationContent : Content;
			NavigationController.NavigationBar.Hidden = false;
			ReadyToContent(content);
		}

		public override void Disappear(bool animated) {
			base.Disappear(animated);
			// Resets the header-height offset that the tab bar controller applies while this
			// screen shows the profile header.
			NavigationController.NavigationBar.y = 0;

			if ( mTopView_mc != null ) {
				// Saved before RemoveTopView discards the view so that AddTopView can scroll back
				// to it.
				mScrollY = mTopView_mc.ScrollY;
			}
			RemoveTopView();

			UserManager.Instance.UpdateUserDataEvent -= OnUpdateUserData;
		}

		public override void Destroy() {
			UserManager.Instance.UpdateUserDataEvent -= OnUpdateUserData;

			RemoveTopView();
			NavigationController.NavigationBar.y = 0;

			base.Destroy();
		}

		//////////////////////////////////////////////////////////////////
		// override methods (public)
		//////////////////////////////////////////////////////////////////
		public override bool ProfileHeaderHidden() {
			// Always shows the profile header, so the tab bar controller shifts the navigation bar
			// down while this screen is current.
			return false;
		}

		public override NavigationBarTitleIcon PreferredNavigationBarTitleIcon() {
			return NavigationBarTitleIcon.MENU;
		}

		//////////////////////////////////////////////////////////////////
		// private methods
		//////////////////////////////////////////////////////////////////
		private void ReadyToContent(Content content) {

			mDestinationContent = content;
			// Keeps the navigation bar hidden until the appear task has finished at least once;
			// AddTopView shows it again.
			NavigationController.NavigationBar.Hidden = !mIsCompletedAppearTask;

			// The callback runs after the task, or immediately once the task has completed: it
			// connects PvP first, then routes.
			StartAppearTask(() => {
				ConnectPvP();
				MoveToContent();
			});
		}

		private void StartAppearTask(Action completeCallback) {

			if ( mIsCompletedAppearTask ) {
				completeCallback();
				return;
			}

			MainScene.Instance.Lock(true);

			// Stops a task that is still running before a new one replaces it, since
			// ReadyToContent can be called again before the first run finishes.
			StopAppearTask();
			// The steps run in order, and the unlock and completion flag come only in the last
			// step. CheckNews receives true only when the destination is the menu root.
			mAppearTask = Routine.Serial (
				CheckAssetLastModified(),
				CheckLoginBonus(),
				CheckNews(mDestinationContent == Content),
				LoadSwfBundles(LinkageSWF.MENU),
				Routine.Func(() => {
					MainScene.Instance.Unlock();

					mIsCompletedAppearTask = true;
					completeCallback();
				})
			);

			UnityUtils.StartCoroutine(mAppearTask);
		}

		private void MoveToContent() {

			// Any content not listed here only logs an error.
			switch ( mDestinationContent ) {

			case Content.MENU_TOP:
				AddTopView();
				break;

			case Content.WEBVIEW_MENU_BANNER:
				PresentMenuBannerController();
				break;

			case Content.USER_INFO:
				PushUserInfoViewController();
				break;

			case Content.MESSAGES:
				PushMessagesViewController();
				break;

			case Content.WEBVIEW_HELP:
				PresentHelpViewController();
				break;

			case Content.CONTACT:
				OpenContact();
				break;

			case Content.REQUEST:
				OpenRequest();
				break;

			case Content.WEBVIEW_CHANGE_DEVICE_MENU:
				PresentChangeDeviceViewController();
				break;

			case Content.WEBVIEW_LAW:
				PresentLawViewController();
				break;

			case Content.WEBVIEW_PRIVACY_POLICY:
				PresentPrivacyPolicyViewController();
				break;

			case Content.WEBVIEW_RULE:
				PresentRuleViewController();
				break;

			case Content.WEB_SITE:
				OpenWebSite();
				break;

			case Content.TWITTER:
				OpenTwitter();
				break;

			case Content.LINE:
				OpenLine();
				break;

			case Content.WIKI:
				OpenWiki();
				break;

			case Content.WEBVIEW_COPYRIGHTS:
				PresentCopyrightsViewController();
				break;

			case Content.FRIEND_LIST:
				PushFriendListViewController();
				break;

			case Content.WEBVIEW_INTRODUCE_CAMPAIGN:
				PresentIntroduceWebViewController();
				break;

			case Content.FRIEND_REQUEST_LIST:
				PushRequestListViewController();
				break;

			case Content.FRIEND_SEARCH:
			case Content.FRIEND_APPLY:
				PushSearchViewController();
				break;

			case Content.PURCHASE_STAR_PIECE:
				PresentModalPurchaseController(false, true);
				break;

			case Content.ADD_MAX_BOX_SLOT:
				{
					// PvP is reconnected after the item is used whether or not that succeeded;
					// stamina recovery below does the same.
					UseAddMaxBoxSlot(null, (bool success) => {
						ConnectPvP();
					});
				}
				break;

			case Content.TITLE:
				MainScene.Instance.BackToTitle(TabContent.MENU, false);
				break;

			case Content.WEBVIEW_NEWS:
				// Unlike the web views further down, news has no close callback, so closing it
				// never rebuilds the top view.
				PresentModalWebViewController(CameraHelper.ModalLayer, Content.WEBVIEW_NEWS);
				break;

			case Content.RECOVERY_STAMINA:
				{
					UseStaminaRecovery(null, StaminaRecoveryReason.UNKNOWN, (bool success) => {
						ConnectPvP();
					});
				}
				break;

			case Content.WEBVIEW_REVERSI_CHANNEL:
				PresentReversiChannel();
				break;

			case Content.GIFTBOX:
				PresentGiftBoxModalViewController();
				break;

			case Content.REFERENCE:
				PushReferenceViewController();
				break;

			case Content.FAVORITE:
				PresentFavoriteCardBoxViewController();
				break;

			default:
				UnityEngine.Debug.LogError("Invalid content.");
				break;
			}
		}

		/// <summary>
		/// Removes any existing view first so that repeated routing to MENU_TOP never stacks two.
		/// The scale is width / 1024, so a 768-wide rect gives 0.75. Picks inside the view re-enter
		/// ReadyToContent.
		/// </summary>
		private void AddTopView() {
			if ( NavigationController != null ) {
				NavigationController.NavigationBar.Hidden = false;
				NavigationController.NavigationBar.IsBackable = false;
			}

			RemoveTopView();

			UnityEngine.Rect screenRect = LayoutUtils.RECT_EXCLUDE_PROFILE_HEADER_NAV_BAR;
			float scale = screenRect.width / 1024f;

			mTopView_mc = new MenuTopView(screenRect, scale, mCurrentDisplayBanner, (Content content) => {
				ReadyToContent(content);
			});

			mView_mc.addChild (mTopView_mc);
			mTopView_mc.ScrollTo(mScrollY);
		}

		/// <summary>
		/// Clears the field after removal, so Disappear and Destroy can both call this safely in
		/// sequence.
		/// </summary>
		private void RemoveTopView() {
			if ( mTopView_mc != null ) {
				mTopView_mc.Destroy();
				mView_mc.removeChild(mTopView_mc);
				mTopView_mc = null;
			}
		}

		private void PushUserInfoViewController() {
			// Pushed screens are built in the navigation controller's ContentView, not in this
			// screen's view.
			UserInfoViewController userInfoViewController = new UserInfoViewController(NavigationController.ContentView);
			NavigationController.PushViewController(userInfoViewController);
		}

		private void PushMessagesViewController() {
			MessageListViewController messageListViewController = new MessageListViewController(NavigationController.ContentView);
			NavigationController.PushViewController(messageListViewController);
		}

		private void PresentChangeDeviceViewController() {
			PresentModalWebViewController(CameraHelper.ModalLayer, Content.WEBVIEW_CHANGE_DEVICE_MENU, closeCallback: OnCloseModalWebView);
		}

		private void PresentIntroduceWebViewController() {
			PresentModalWebViewController(CameraHelper.ModalLayer, Content.WEBVIEW_INTRODUCE_CAMPAIGN, closeCallback: OnCloseModalWebView);
		}

		/// <summary>
		/// Rebuilds the root only when no top view exists, which happens when a web view was opened
		/// straight from an Appear destination and nothing stands behind it.
		/// </summary>
		private void OnCloseModalWebView(System.Object param) {
			if ( mTopView_mc == null ) {
				ReadyToContent(Content);
			}
		}

		private void PushFriendListViewController() {
			FriendListViewController viewController = new FriendListViewController(NavigationController.ContentView);
			NavigationController.PushViewController(viewController);
		}

		private void PushRequestListViewController() {
			FriendRequestListViewController viewController = new FriendRequestListViewController(NavigationController.ContentView);
			NavigationController.PushViewController(viewController);
		}

		private void PushSearchViewController() {
			FriendSearchViewController viewController = new FriendSearchViewController(NavigationController.ContentView);
			NavigationController.PushViewController(viewController);
		}

		private void PushReferenceViewController() {
			ReferenceViewController viewController = new ReferenceViewController(NavigationController.ContentView);
			NavigationController.PushViewController(viewController);
		}

		private void PresentFavoriteCardBoxViewController() {

			// When the modal reports an update, the saved favorite card id is overwritten with
			// string.Empty.
			FavoriteModalNavigationController.Create((bool isUpdated) => {

				if ( isUpdated ) {
					UserPrefs.SaveFavoriteCardUqId(string.Empty);
				}
			});
		}

		private void PresentMenuBannerController() {
			// The banner's link opens in the generic WEBVIEW content and uses the same close
			// handling as the other web views.
			PresentModalWebViewController(CameraHelper.ModalLayer, Content.WEBVIEW, mCurrentDisplayBanner.Link, OnCloseModalWebView);
		}

		private void PresentHelpViewController() {
			PresentModalWebViewController(CameraHelper.ModalLayer, Content.WEBVIEW_HELP, closeCallback: OnCloseModalWebView);
		}

		private void PresentLawViewController() {
			PresentModalWebViewController(CameraHelper.ModalLayer, Content.WEBVIEW_LAW, closeCallback: OnCloseModalWebView);
		}

		private void PresentPrivacyPolicyViewController() {
			PresentModalWebViewController(CameraHelper.ModalLayer, Content.WEBVIEW_PRIVACY_POLICY, closeCallback: OnCloseModalWebView);
		}

		private void PresentRuleViewController() {
			PresentModalWebViewController(CameraHelper.ModalLayer, Content.WEBVIEW_RULE, closeCallback: OnCloseModalWebView);
		}

		private void PresentCopyrightsViewController() {
			PresentModalWebViewController(CameraHelper.ModalLayer, Content.WEBVIEW_COPYRIGHTS, closeCallback: OnCloseModalWebView);
		}

		private void PresentGiftBoxModalViewController() {
			GiftBoxModalNavigationController.Create();
		}

		private void OpenWiki() {
			OpenURL(StaticData.Instance.WikiURL);
		}

		private void OpenContact() {
			// Contact and request both ask for confirmation first and open the mail app, with the
			// user id and the menuBtn tag, only on the positive choice.
			AlertsFactory.CreateConfirmMailApp(CameraHelper.AlertLayer, (IAlert alert, int index) => {
				
				if ( alert.IsSelectPositive ) {
					ApplicationUtils.OpenMailAppForContact(UserManager.Instance.User.UserId, "menuBtn");
				}
			});
		}

		private void OpenRequest() {
			AlertsFactory.CreateConfirmMailApp(CameraHelper.AlertLayer, (IAlert alert, int index) => {
				
				if ( alert.IsSelectPositive ) {
					ApplicationUtils.OpenMailAppForRequest(UserManager.Instance.User.UserId, "menuBtn");
				}
			});
		}

		private void OpenWebSite() {
			OpenURL(StaticData.Instance.WebsiteURL);
		}

		private void OpenTwitter() {
			OpenURL(StaticData.Instance.TwitterURL);
		}

		private void OpenLine() {
			OpenURL(StaticData.Instance.LineURL);
		}

		/// <summary>
		/// Logs the page view under the same menuBtn tag before Unity opens the URL.
		/// </summary>
		private void OpenURL(string url) {
			WebPageViewLogger.SendIfPossible("menuBtn", url);
			UnityEngine.Application.OpenURL(url);
		}

		private void OnUpdateUserData(System.Object sender, UserDataUpdateEventArgs args) {

			// Updates are ignored when no top view exists, because the next AddTopView builds a
			// fresh one.
			if ( mTopView_mc != null ) {
				// UserManagerから再取得はせず、即反映させる
				mTopView_mc.Update();
			}
		}
	}
}
