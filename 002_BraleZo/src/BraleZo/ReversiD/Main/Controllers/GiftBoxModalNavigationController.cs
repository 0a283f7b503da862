/*
 * Modal gift box opened through the static Create, which builds the controller on the modal layer,
 * shows it, and sets Presented. Its dismiss closure hides and destroys the controller, resets
 * Presented, and forwards the new badge count to the caller. The count comes either from
 * GiftBoxViewController's own callback or from Dismiss, which reads its total badge.
 * mDismissCallback is nulled after the first call, so the teardown runs once.
 */
using System;

using BraleZo.ReversiD.Views;

using pumpkin.display;

using BraleZo.ReversiD.Main.Helpers;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Main.Views;

namespace BraleZo.ReversiD.Main.Controllers
{
	public class GiftBoxModalNavigationController : ModalNavigationController
	{
		private Action<int> mDismissCallback;
		private GiftBoxViewController mController;

		private GiftBoxModalNavigationController (DisplayObjectContainer container, MainTabBarController tabBarController, Action<int> dismissCallback) : base (container, true)
		{
			TabBarController = tabBarController;
			mDismissCallback = dismissCallback;
		}

		public static GiftBoxModalNavigationController Create (Action<int> dismissCallback = null)
		{
			// Declared before the constructor call so the dismiss closure can capture the variable
			// and reach the instance assigned to it.
			GiftBoxModalNavigationController controller = null;
			controller = new GiftBoxModalNavigationController (
				CameraHelper.ModalLayer,
				MainSceneHelper.TabBarController, 
				delegate (int newBadgeCount) {
					controller.Disappear (true);
					Presented = false;
					if (dismissCallback != null) {
						dismissCallback (newBadgeCount);
					}
					controller.Destroy();
					controller = null;
				}
			);
			controller.Appear (true);
			Presented = true;
			return controller;
		}

		public static bool Presented {
			get;
			private set;
		}
		
		// ModalNavigationController
		public override void Appear (bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
		{
			base.Appear (animated, destinationContent, navigationOptions);
		}

		public override void Disappear (bool animated)
		{
			base.Disappear (animated);
		}

		public override void Destroy ()
		{
			base.Destroy ();
		}

		protected override AppViewController CreateTopViewController (Content destinationContent)
		{
			// The view controller can close the modal itself; the shared null check keeps a later
			// Dismiss from tearing down again.
			var controller = new GiftBoxViewController (ContentView, delegate (int newBadgeCount) {
				if (mDismissCallback != null) {
					mDismissCallback (newBadgeCount);
					mDismissCallback = null;
				}
			});
			mController = controller;
			return controller;
		}

		protected override void Dismiss ()
		{
			if (mDismissCallback != null) {
				mDismissCallback (mController.GetTotalBadge ());
				mDismissCallback = null;
			}
		}
	} // GiftBoxModalNavigationController
} // BraleZo.ReversiD.Main.Controllers
