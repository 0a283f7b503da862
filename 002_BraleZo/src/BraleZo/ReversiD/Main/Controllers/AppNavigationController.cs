/*
 * Keeps a stack of child view controllers for one navigation flow, showing only the top one and,
 * when required, a navigation bar that mirrors its title and styling. Push, pop, swap and
 * pop-to-top hide the outgoing controller and destroy any controller they remove. They then show
 * the new top through AppearViewController and raise NavigationEvent with its content. The bar's
 * back button and the hard back key both lead to PopViewController, except that the hard key at
 * the root switches the tab bar instead. The constructors subscribe to user-data updates, which
 * Destroy removes.
 */
using System.Collections;
using pumpkin.display;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Main.Events;
using BraleZo.ReversiD.Main.Helpers;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Main.Views;
using BraleZo.ReversiD.Services;
using BraleZo.ReversiD.Views;
using UnityEngine;
using System;

namespace BraleZo.ReversiD.Main.Controllers
{
	public class AppNavigationController : AppViewController
	{
		#region private members

		/// <summary>
		/// Holds AppViewController instances, with the top entry as the visible controller; every
		/// read casts back to that type.
		/// </summary>
		private Stack mStackViewControllers;
		/// <summary>
		/// Decides whether AddNavigationBar builds a bar: the first constructor always sets true,
		/// while the tab-bar constructor uses its argument, which defaults to false.
		/// </summary>
		private bool mNavigationBarRequired;
		
		#endregion

		#region public properties

		public AppDisplayObjectContainer ContentView { get; private set; }
		public NavigationBar NavigationBar { get; protected set; }

		/// <summary>
		/// With no bar the getter returns an empty string; the setter also recomputes whether the
		/// back button shows, from IsTop, and asks the tab bar to recheck.
		/// </summary>
		public virtual string Title
		{
			get
			{
				if (NavigationBar != null)
				{
					return NavigationBar.Title;
				}

				return string.Empty;
			}

			set
			{
				if (NavigationBar != null)
				{
					NavigationBar.Title = value;
					NavigationBar.IsBackable = !IsTop;
				}

				if (TabBarController != null)
				{
					TabBarController.CheckBackable();
				}
			}
		}

		public bool IsTop
		{
			// Counts of both zero and one count as top, so the pop methods do nothing on an empty
			// or single-entry stack.
			get { return mStackViewControllers.Count == 1 || mStackViewControllers.Count == 0; }
		}

		public bool IsEmptyViewController
		{
			get { return mStackViewControllers.Count == 0; }
		}

		public int StackCount
		{
			get { return mStackViewControllers.Count; }
		}

		public AppViewController CurrentViewController
		{
			get
			{
				if (IsEmptyViewController)
				{
					return null;
				}

				return mStackViewControllers.Peek() as AppViewController;
			}
		}

		#endregion

		#region public event handlers

		/// <summary>
		/// Starts with an empty delegate, so DispatchEvent can invoke it without a null check.
		/// </summary>
		public event EventHandler<NavigationEventArgs> NavigationEvent = delegate { };

		#endregion

		#region constructor & destructor

		public AppNavigationController(DisplayObjectContainer container) : base(container)
		{
			mNavigationBarRequired = true;

			mStackViewControllers = new Stack();
			AddChildren();
			
			UserManager.Instance.UpdateUserDataEvent += OnUserDataUpdated;
		}

		public AppNavigationController(DisplayObjectContainer container, MainTabBarController tabBarController, bool navigationBarRequired = false) : base(container)
		{
			mNavigationBarRequired = true;

			mNavigationBarRequired = navigationBarRequired;
			TabBarController = tabBarController;

			mStackViewControllers = new Stack();
			AddChildren();

			UserManager.Instance.UpdateUserDataEvent += OnUserDataUpdated;
		}

		/// <summary>
		/// Order matters: unsubscribe first, then disappear and destroy every child, then drop the
		/// bar, and only then run the base teardown.
		/// </summary>
		public override void Destroy()
		{
			UserManager.Instance.UpdateUserDataEvent -= OnUserDataUpdated;

			EnabledBackHardKey(false);
			ClearStack();
			RemoveChildren();
			base.Destroy();
		}

		public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
		{
			// Only the current top child is forwarded the appearance; entries below it stay
			// hidden.
			base.Appear(animated, destinationContent, navigationOptions);

			AppViewController currentViewController = CurrentViewController;

			if (currentViewController != null)
			{
				AppearViewController(currentViewController, animated, destinationContent, navigationOptions);
			}
		}

		public override void Disappear(bool animated)
		{
			base.Disappear(animated);

			AppViewController currentViewController = CurrentViewController;

			if (currentViewController != null)
			{
				DisappearViewController(currentViewController, animated);
			}
		}
		#endregion

		#region public methods

		public virtual void PopToTopViewController(Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
		{
			if (IsEmptyViewController || IsTop)
			{
				return;
			}

			// Pops and destroys until one entry remains, then re-shows the root through Appear;
			// for example, a stack of four loses three entries.
			while (true)
			{
				AppViewController currentViewController = mStackViewControllers.Pop() as AppViewController;
				DisappearViewController(currentViewController, false);
				currentViewController.Destroy();

				if (IsTop)
				{
					Appear(false, destinationContent, navigationOptions);
					break;
				}
			}

			// A root always remains here, so the current controller is non-null.
			DispatchEvent();
		}

		public AppViewController PopViewController()
		{
			// Returns null when nothing lies below the top; otherwise returns the removed
			// controller, which has already been destroyed.
			if (IsEmptyViewController || IsTop)
			{
				return null;
			}

			AppViewController currentViewController = mStackViewControllers.Pop() as AppViewController;
			DisappearViewController(currentViewController, false);
			currentViewController.Destroy();

			AppViewController newViewController = CurrentViewController;

			if (newViewController != null)
			{
				// The removed controller disappears without animation, while the revealed one
				// appears animated.
				AppearViewController(newViewController, true);
			}

			DispatchEvent();
			return currentViewController;
		}

		public AppViewController PushViewController(AppViewController newViewController, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
		{
			AppViewController currentViewController = CurrentViewController;

			if (currentViewController != null)
			{
				DisappearViewController(currentViewController, false);
			}

			// The child gets its link to this controller before it is pushed and shown.
			newViewController.SetUpNavigationController(this);
			mStackViewControllers.Push(newViewController);

			// Animation is used only when something lies below, so the first push shows the root
			// without animation.
			AppearViewController(newViewController, mStackViewControllers.Count > 1, destinationContent, navigationOptions);
			DispatchEvent();
			return newViewController;
		}

		public void SwapNavigationController(AppViewController newViewController, INavigationOptions options = null)
		{
			// The condition holds whenever the stack has at least one entry, so the top is
			// replaced and the depth is kept; on an empty stack the new controller is simply
			// pushed. With three entries, the third is swapped and the count stays three.
			if (!IsEmptyViewController || !IsTop)
			{
				AppViewController oldViewController = mStackViewControllers.Pop() as AppViewController;
				DisappearViewController(oldViewController, false);
				oldViewController.Destroy();
			}

			PushViewController(newViewController, Content.UNKNOWN, options);
		}

		public override bool BackableByAndroidBackButton()
		{
			// The current child can veto the back key before the shared rule decides.
			if (CurrentViewController != null && !CurrentViewController.BackableByAndroidBackButton())
			{
				return false;
			}

			return HardKeyBackable.BackableMainSceneNavigation(this);
		}

		public virtual bool GetSelectedTabLiliaNavIconRequired()
		{
			return false;
		}

		#endregion

		#region protected methods

		protected override void LoadView()
		{
			base.LoadView();

			ContentView = new AppDisplayObjectContainer();
			mView_mc.addChild(ContentView);
		}

		protected virtual NavigationBar CreateNavigationBar(Action<NavigationBar> callback)
		{
			return new NavigationBar(callback);
		}

		protected void EnabledBackHardKey(bool enabled)
		{
			// Without a hard-key service instance, registering and unregistering are both skipped.
			if (BraleZo.ReversiD.Services.HardKeyInputService.Instance == null)
			{
				return;
			}

			if (enabled)
			{
				BraleZo.ReversiD.Services.HardKeyInputService.Instance.RegisterBackEvent(OnBackHardKeyEvent);
			}
			else
			{
				BraleZo.ReversiD.Services.HardKeyInputService.Instance.UnregisterBackEvent(OnBackHardKeyEvent);
			}
		}

		protected virtual void OnBackHardKeyEvent(object sender, HardKeyBackEventArgs args)
		{
			if (MainScene.Instance == null)
			{
				Debug.LogError("Is not main scene.Override this method.");
				return;
			}

			if (!BackableByAndroidBackButton())
			{
				return;
			}

			// At the root with a tab bar, the back key selects the PVP_BATTLE tab instead of
			// popping.
			if (IsTop && TabBarController != null)
			{
				TabBarController.Select(TabContent.PVP_BATTLE);
			}
			else
			{
				PopViewController();
			}
		}

		protected void ChangeTopViewController(AppViewController newViewController)
		{
			// Clearing destroys the root too, so the new controller becomes the only entry and
			// shows without animation.
			ClearStack();
			PushViewController(newViewController);
		}

		protected bool Contains<T>() where T : AppViewController
		{
			// Enumerating a Stack runs from top to bottom, so this and GetViewController find the
			// topmost match.
			foreach (var viewController in mStackViewControllers)
			{
				if (viewController is T)
				{
					return true;
				}
			}

			return false;
		}

		protected T GetViewController<T>() where T : AppViewController
		{
			foreach (var viewController in mStackViewControllers)
			{
				if (viewController is T)
				{
					return viewController as T;
				}
			}

			return null;
		}

		#endregion

		#region private methods

		private void ClearStack()
		{
			// Entries are disappeared and destroyed during the loop but removed only afterwards,
			// because changing a Stack while enumerating it throws.
			foreach (var viewController in mStackViewControllers)
			{
				AppViewController appViewController = viewController as AppViewController;
				appViewController.Disappear(false);
				appViewController.Destroy();
			}

			mStackViewControllers.Clear();
		}

		private void AppearViewController(AppViewController viewController, bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
		{
			// The title is set before the child appears; bar styling is applied only if this child
			// is the stack top.
			Title = viewController.Title;
			viewController.Appear(animated, destinationContent, navigationOptions);

			if (NavigationBar != null && CurrentViewController == viewController)
			{
				NavigationBar.Style = viewController.PreferredNavigationBarStyle();
				NavigationBar.ShadowHidden = viewController.PreferredNavigationBarShadowHidden();
				NavigationBar.TitleIcon = viewController.PreferredNavigationBarTitleIcon();
				NavigationBar.SubTitle = viewController.PreferredNavigationBarSubTitle();
				NavigationBar.TitleColor = viewController.PreferredNavigationBarTitleColor();
			}
		}

		private void DisappearViewController(AppViewController viewController, bool animated)
		{
			viewController.Disappear(animated);
		}

		private void AddChildren()
		{
			AddNavigationBar();
		}

		private void RemoveChildren()
		{
			RemoveNavigationBar();
		}

		private void AddNavigationBar()
		{
			if (!mNavigationBarRequired)
			{
				return;
			}

			// The bar's back callback pops one level, and the bar starts hidden.
			NavigationBar = CreateNavigationBar((sender) => { PopViewController(); });
			NavigationBar.Hidden = true;
			mView_mc.addChild(NavigationBar);
		}

		private void RemoveNavigationBar()
		{
			if (NavigationBar != null)
			{
				// The bar is destroyed before it is detached, then nulled so that Title and
				// OnUserDataUpdated skip it.
				NavigationBar.Destroy();
				mView_mc.removeChild(NavigationBar);
				NavigationBar = null;
			}
		}

		private void DispatchEvent()
		{
			// Reads the top's Content, so it must follow a push, or a pop that leaves at least one
			// entry.
			NavigationEvent(this, new NavigationEventArgs(CurrentViewController.Content));
		}

		private void OnUserDataUpdated(object sender, UserDataUpdateEventArgs args)
		{
			// Refreshes the bar with the latest user from the manager rather than from the event
			// args.
			if (NavigationBar != null)
			{
				NavigationBar.UpdateUserData(UserManager.Instance.User);
			}
		}

		#endregion
	}
}
