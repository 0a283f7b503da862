/*
 * Gacha tab navigation stack: it starts a background music track when built and pushes a
 * GachaTopViewController the first time it appears with an empty stack. It also enables the back
 * hard key, supplies a gacha-specific navigation bar, and unloads all materials before the base
 * teardown.
 */
using System;

using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Main.Views;
using BraleZo.ReversiD.Views;

using pumpkin.display;

namespace BraleZo.ReversiD.Main.Controllers.Gacha
{
	
	public class GachaNavigationController : AppNavigationController
	{
		public GachaNavigationController (DisplayObjectContainer container, MainTabBarController tabBarController) : base (container, tabBarController, true)
		{
			AudioUtils.PlayBGM ("mus013");
		}

		// AppNavigationController
		public override void Appear (bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
		{
			base.Appear (animated, destinationContent, navigationOptions);
			EnabledBackHardKey (true);
			if (IsEmptyViewController) {
				// The top screen is pushed only when the stack is empty, so returning to the tab
				// keeps whatever screen is on top; destinationContent and options pass through to
				// it.
				PushViewController (new GachaTopViewController (ContentView), destinationContent, navigationOptions);
			}
		}

		public override void Disappear (bool animated)
		{
			base.Disappear (animated);
		}

		public override void Destroy ()
		{
			MaterialManager.UnloadAllMaterials ();
			base.Destroy ();
		}

		protected override NavigationBar CreateNavigationBar (Action<NavigationBar> callback)
		{
			return new NavigationBarGacha (callback);
		}
	}
}
