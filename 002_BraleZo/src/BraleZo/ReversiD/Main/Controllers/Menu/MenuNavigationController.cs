/*
 * Navigation controller for the menu tab: it starts background music when created and, on each
 * Appear, enables the back hardware key and pushes MenuTopViewController as the root if the stack
 * is empty. It uses the menu navigation bar, shows that bar's detail area only for friend screens,
 * and on Destroy unhooks its handler and unloads all materials before the base teardown.
 */
using System;
using BraleZo.ReversiD.Main.Views;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Main.Events;
using BraleZo.ReversiD.Main.Controllers.Friend;
using BraleZo.ReversiD.Views;
using pumpkin.display;
using BraleZo.ReversiD.Assets;

namespace BraleZo.ReversiD.Main.Controllers.Menu {

	public class MenuNavigationController : AppNavigationController {

		public MenuNavigationController(DisplayObjectContainer container, MainTabBarController tabBarController) : base(container, tabBarController, true) {
			// Listens to its own navigation events; the handler is removed in Destroy.
			NavigationEvent += OnNavigationChanged;

			AudioUtils.PlayBGM("mus001");
		}

		public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null) {
			base.Appear(animated, destinationContent, navigationOptions);
			EnabledBackHardKey(true);

			// Pushes the root only into an empty stack, so re-appearing keeps the current screens;
			// the destination goes to the menu root, which routes it.
			if ( IsEmptyViewController ) {
				PushViewController(new MenuTopViewController(ContentView), destinationContent, navigationOptions);
			}
		}

		public override void Disappear(bool animated) {
			base.Disappear(animated);
		}

		public override void Destroy() {
			NavigationEvent -= OnNavigationChanged;

			MaterialManager.UnloadAllMaterials();

			base.Destroy();
		}

		//////////////////////////////////////////////////////////////////
		// override methods (protected)
		//////////////////////////////////////////////////////////////////
		protected override NavigationBar CreateNavigationBar(Action<NavigationBar> callback) {
			return new NavigationBarMenu(callback);
		}

		//////////////////////////////////////////////////////////////////
		// private methods
		//////////////////////////////////////////////////////////////////
		private void OnNavigationChanged(System.Object sender, NavigationEventArgs args) {

			// The four friend contents show the bar's detail area, and every other content hides
			// it.
			switch ( args.Content ) {

			case Content.FRIEND_LIST:
			case Content.FRIEND_REQUEST_LIST:
			case Content.FRIEND_SEARCH:
			case Content.FRIEND_APPLY:

				NavigationBar.HiddenDetail = false;
				break;

			default:
				NavigationBar.HiddenDetail = true;
				break;
			}
		}
	}
}
