/*
 * Hosts the main tabbed screen: a tab bar, a profile header and one navigation controller for the
 * selected tab, built inside a container that sits beneath both. Switching to a different tab,
 * either through Select or through the callback handed to the tab bar, locks the scene, tears down
 * the old navigation controller, unloads unused assets and then builds the new one in a coroutine,
 * showing it one frame later. Choosing the tab that is already open keeps its controller and only
 * pops to the root or forwards the destination. Navigation events from the active controller set
 * the profile header, the navigation bar offset, the scene background and the tab-bar guide icons,
 * and the icons also refresh when user data changes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Main.Events;
using BraleZo.ReversiD.Main.Views;
using BraleZo.ReversiD.Main.Controllers.Shop;
using BraleZo.ReversiD.Main.Controllers.Battle;
using BraleZo.ReversiD.Main.Controllers.CardBox;
using BraleZo.ReversiD.Main.Controllers.Gacha;
using BraleZo.ReversiD.Main.Controllers.Menu;
using BraleZo.ReversiD.Views;
using pumpkin.display;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Main.Helpers;

namespace BraleZo.ReversiD.Main.Controllers {

	public class MainTabBarController : AppViewController {

		/// <summary>
		/// Tab built on the first Appear; if it is UNKNOWN, Appear logs an error and shows nothing.
		/// </summary>
		private TabContent mStartTab;
		/// <summary>
		/// The single live navigation controller for SelectedTabContent; it is null before the
		/// first selection and between teardown and creation during a tab switch.
		/// </summary>
		private AppNavigationController mActiveNavigationController;
		private ProfileHeaderView mProfileHeader_mc;

		public MainTabBarController(DisplayObjectContainer container, TabContent startTab) : base(container) {
			mStartTab = startTab;

			// Removed again in Destroy; until then the user manager's event keeps a delegate that
			// references this controller.
			UserManager.Instance.UpdateUserDataEvent += OnUpdateUserData;
		}

		public TabContent SelectedTabContent {
			get; private set;
		}

		public MainTabBar TabBar {
			get; private set;
		}

		public bool IsTop {
			get {
				// False while no navigation controller exists, which makes CheckBackable turn the
				// back state on.
				return (mActiveNavigationController != null && mActiveNavigationController.IsTop);
			}
		}

		//////////////////////////////////////////////////////////////////
		// override methods
		//////////////////////////////////////////////////////////////////
		public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null) {
			base.Appear(animated, destinationContent, navigationOptions);

			if ( mStartTab == TabContent.UNKNOWN ) {
				Debug.LogError("無効なTabContent.\n" + mStartTab);
				return;
			}

			// The first appearance builds the start tab, and later appearances re-show the
			// existing controller so its stack is kept.
			if ( mActiveNavigationController == null ) {
				Select(mStartTab, destinationContent, navigationOptions);
			} else {
				mActiveNavigationController.Appear(animated, destinationContent, navigationOptions);
			}
		}

		public override void Disappear(bool animated) {
			base.Disappear(animated);

			if ( mActiveNavigationController != null ) {
				mActiveNavigationController.Disappear(animated);
			}
		}

		public override void Destroy() {
			DestroyNavigationController();

			TabBar.Destroy();

			mProfileHeader_mc.Destroy();

			UserManager.Instance.UpdateUserDataEvent -= OnUpdateUserData;

			base.Destroy();
		}

		//////////////////////////////////////////////////////////////////
		// public methods
		//////////////////////////////////////////////////////////////////
		public void Select(TabContent newTabContent, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null) {
			// Updates the tab bar highlight first, then hands the switch to
			// ChangeNavigationController, which tab-bar callbacks also reach through
			// OnTabSelected.
			TabBar.Select(newTabContent, false);
			ChangeNavigationController(newTabContent, destinationContent, navigationOptions);
		}

		public void UpdateLiliaNavIcons() {
			// Hides every guide icon and then shows at most one, on the tab the helper reports, or
			// none once everything is completed.
			TabBar.HideAllLiliaNavIcons();

			if ( LiliaNavHelper.IsAllCompleted ) {
				return;
			}

			TabContent liliaNavTabContent = LiliaNavHelper.GetCurrentLiliaNavTabContent();
			TabBar.LiliaNavIconEnabledAt(liliaNavTabContent, true);

			// When the guide points at the tab that is already open, the open navigation
			// controller decides whether the icon stays on.
			if ( liliaNavTabContent == SelectedTabContent ) {
				bool required = mActiveNavigationController.GetSelectedTabLiliaNavIconRequired();
				TabBar.LiliaNavIconEnabledAt(SelectedTabContent, required);
			}
		}

		public void CheckBackable() {
			// The back state is on whenever the active stack is below its root.
			TabBar.Backable = (!IsTop);
		}

		public void ActiveProfileHeader(bool active, bool visibleShadow) {
			mProfileHeader_mc.visible = active;
			mProfileHeader_mc.HiddenShadow = !visibleShadow;
		}

		//////////////////////////////////////////////////////////////////
		// override methods (protected)
		//////////////////////////////////////////////////////////////////
		protected override void LoadView() {
			base.LoadView();

			// The content container goes in at index 0 so that tab content draws beneath the tab
			// bar and header added after it.
			mContainer_mc = new AppDisplayObjectContainer();
			mView_mc.addChildAt(mContainer_mc, 0);

			TabBar = new MainTabBar(OnTabSelected);
			mView_mc.addChild(TabBar);

			mProfileHeader_mc = new ProfileHeaderView();
			mView_mc.addChild(mProfileHeader_mc);
			// Stays hidden until a tab switch or a navigation event turns it on.
			mProfileHeader_mc.visible = false;
		}

		//////////////////////////////////////////////////////////////////
		// private methods
		//////////////////////////////////////////////////////////////////
		private void OnTabSelected(TabContent newTabContent) {
			ChangeNavigationController(newTabContent);
		}

		private void ChangeNavigationController(TabContent newTabContent, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null) {

			// UNKNOWN from the tab bar acts as a back press on the active stack, so an active
			// controller must exist.
			if ( newTabContent == TabContent.UNKNOWN ) {
				mActiveNavigationController.PopViewController();
				return;
			}

			// SelectedTabContent changes only inside the creation coroutine. Re-selecting the open
			// tab pops to the root when the stack is deeper; otherwise it only forwards a specific
			// destination.
			bool isSame = (SelectedTabContent == newTabContent);

			if ( isSame ) {
				if ( !IsTop ) {
					PopToTopViewController(destinationContent, navigationOptions);
				} else {
					if ( destinationContent != Content.UNKNOWN ) {
						mActiveNavigationController.Appear(true, destinationContent, navigationOptions);
					}
				}
			} else {
				// Locks input for the switch; this method does not unlock it.
				MainScene.Instance.Lock(true);

				// Shows the header with its shadow and disables back as defaults until a
				// navigation event from the new tab recomputes them.
				ActiveProfileHeader(true, true);
				TabBar.Backable = false;

				if ( mActiveNavigationController != null ) {
					mActiveNavigationController.Disappear(true);
				}

				// Runs in series, so the old controller is destroyed and unused assets are
				// unloaded before the new tab's controller is created.
				UnityUtils.StartCoroutine(Routine.Serial(
					Routine.Func(() => {
						DestroyNavigationController();

						Resources.UnloadUnusedAssets();						
					}),
					CreateNewNavigationControlller(newTabContent, destinationContent, navigationOptions)
				));
			}
		}

		/// <summary>
		/// Subscribes to navigation events before Appear so the new tab's first event reaches
		/// OnNavigationUpdated. Appear is deferred by one frame with yield return null.
		/// </summary>
		private IEnumerator CreateNewNavigationControlller(TabContent tabContent, Content destinationContent, INavigationOptions navigationOptions) {

			SelectedTabContent = tabContent;

			//画面の切り替え
			mActiveNavigationController = CreateNavigationController(SelectedTabContent);
			mActiveNavigationController.NavigationEvent += OnNavigationUpdated;
			mActiveNavigationController.NavigationBar.UpdateUserData(UserManager.Instance.User);

			yield return null;

			mActiveNavigationController.Appear(true, destinationContent, navigationOptions);
		}

		private void PopToTopViewController(Content destinationContent, INavigationOptions navigationOptions) {
			if ( mActiveNavigationController != null ) {
				mActiveNavigationController.PopToTopViewController(destinationContent, navigationOptions);
			}
		}

		private void DestroyNavigationController() {
			if ( mActiveNavigationController != null ) {
				mActiveNavigationController.NavigationEvent -= OnNavigationUpdated;
				mActiveNavigationController.Destroy();
				mActiveNavigationController = null;
			}
		}

		/// <summary>
		/// Each known tab gets its own controller class, built in the shared container with this as
		/// owner. Any other value logs an error and returns null.
		/// </summary>
		private AppNavigationController CreateNavigationController(TabContent tabContent) {
			AppNavigationController navigationController = null;

			switch ( tabContent ) {

			case TabContent.SHOP:
				navigationController = new ShopNavigationController(mContainer_mc, this);
				break;
			case TabContent.PVP_BATTLE:
				navigationController = new BattleNavigationController(mContainer_mc, this);
				break;
			case TabContent.CARD_BOX:
				navigationController = new CardBoxNavigationController(mContainer_mc, this);
				break;
			case TabContent.GACHA:
				navigationController = new GachaNavigationController(mContainer_mc, this);
				break;
			case TabContent.MENU:
				navigationController = new MenuNavigationController(mContainer_mc, this);
				break;

			default:
				UnityEngine.Debug.LogError(tabContent + " is invalid.");
				break;
			}

			return navigationController;
		}

		private void OnNavigationUpdated(System.Object sender, NavigationEventArgs args) {
			// On every navigation change, the current view controller's preferences set header
			// visibility and shadow, shift the navigation bar down by PROFILE_HEADER_H while the
			// header shows, choose the scene background and refresh the guide icons.
			AppViewController viewController = mActiveNavigationController.CurrentViewController;

			bool active = !viewController.ProfileHeaderHidden();
			bool visibleShadow = !viewController.ProfileHeaderShadowHidden();
			ActiveProfileHeader(active, visibleShadow);

			mActiveNavigationController.NavigationBar.y = active ? LayoutUtils.PROFILE_HEADER_H : 0;

			// MainScene may be absent, so the background change is skipped in that case.
			if ( MainScene.Instance != null ) {
				MainScene.Instance.ChangeBackgroundStyle(viewController.PreferredMainSceneBackgroundStyle());
			}

			UpdateLiliaNavIcons();
		}

		private void OnUpdateUserData(System.Object sender, UserDataUpdateEventArgs args) {
			UpdateLiliaNavIcons();
		}
	}
}
