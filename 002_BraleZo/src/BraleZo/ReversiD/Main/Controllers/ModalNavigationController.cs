/*
 * Provides a base for navigation stacks shown as modals over the main scene. A static counter
 * numbers modals as they are built, and only the one whose id equals that count answers the
 * Android back key. On Appear it drops the PvP connection, pushes the subclass's top controller
 * once, and registers a check that refuses Live server connections. Destroy undoes the count,
 * removes the close button, unregisters that check and optionally reconnects PvP. Subclasses
 * supply the top controller and Dismiss, and may add a close button.
 */
using System;

using UnityEngine;

using pumpkin.display;
using pumpkin.events;

using BraleZo.ReversiD.Alerts;
using BraleZo.ReversiD.Main.Helpers;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Main.Views;
using BraleZo.ReversiD.Services;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;

namespace BraleZo.ReversiD.Main.Controllers
{
	public abstract class ModalNavigationController : AppNavigationController
	{
		/// <summary>
		/// Counts modals constructed and not yet destroyed; it is shared by every instance and
		/// compared with mModalId to find the newest.
		/// </summary>
		static int mTotalModal = 0;


		/* PROPERTIES ***************************************************/

		public override string Title
		{
			get { return base.Title; }
			set
			{
				base.Title = value;
				
				if (mClose_btn != null)
				{
					// The close button goes back (pops) everywhere except on the top screen, where
					// it dismisses.
					mClose_btn.Backable = !IsTop;
				}
			}
		}


		/* PRIVATE PROPERTIES *******************************************/

		int mModalId;

		bool mConnectLiveServerOnDestroy;

		BackgroundView mBg_mc;

		ModalCloseButton mClose_btn;


		/*==============================================================*/
		/* Public functions.											*/
		/*==============================================================*/

		public ModalNavigationController(DisplayObjectContainer container, bool connectLiveServerOnDestroy) : base(container)
		{
			mTotalModal++;
			// The id is the count after incrementing, so with two modals already alive the next
			// one gets id 3.
			mModalId = mTotalModal;

			mConnectLiveServerOnDestroy = connectLiveServerOnDestroy;
		}

		public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
		{
			base.Appear(animated, destinationContent, navigationOptions);

			//モーダルが現れるとき, 一時的な切断状態へ.
			DisconnectPvP();

			// 最初にモーダル管理コントローラーが現れるとき.
			if (IsEmptyViewController)
			{
				AppViewController topViewController = CreateTopViewController(destinationContent);
				PushViewController(topViewController, destinationContent, navigationOptions);
			}

			//アニメーションがあれば.
			if (animated)
			{
				NavigationBar.Animate();
			}

			EnabledBackHardKey(true);

			//LiveServer自動接続判定追加
			PvPReadyHelper.RegisterConnectableFunc(IsConnectablePvPServer);
		}

		public override void Disappear(bool animated)
		{
			RemoveCloseButton();

			base.Disappear(animated);
		}

		public override void Destroy()
		{
			// Zeroing the id makes a second Destroy skip the decrement, and Math.Max keeps the
			// count from going below 0.
			if (mModalId > 0)
			{
				mModalId = 0;
				mTotalModal = Math.Max(0, mTotalModal - 1);
			}

			RemoveCloseButton();

			base.Destroy();

			PvPReadyHelper.UnregisterConnectableFunc(IsConnectablePvPServer);
			if (mConnectLiveServerOnDestroy)
			{
				ConnectPvP();
			}
		}

		public override bool BackableByAndroidBackButton()
		{
			// Back is allowed only for the newest modal, while the stage is unlocked and no alert
			// or web view is showing.
			return mModalId == mTotalModal && !ApplicationUtils.LockedStage(mContainer_mc.stage) && !MainSceneHelper.ExistedAlert && !WebViewController.Existed;
		}

		/*==============================================================*/
		/* Private functions.											*/
		/*==============================================================*/

		protected override void LoadView()
		{
			base.LoadView();

			mBg_mc = new BackgroundView();
			// Index 0 places the background beneath every other child of the view.
			mView_mc.addChildAt(mBg_mc, 0);
		}

		protected abstract AppViewController CreateTopViewController(Content destinationContent);

		protected abstract void Dismiss();

		protected override void OnBackHardKeyEvent(object sender, HardKeyBackEventArgs args)
		{
			if (!BackableByAndroidBackButton())
			{
				return;
			}

			// On the top screen back closes the whole modal; deeper screens pop one level.
			if (IsTop)
			{
				Dismiss();
			}
			else
			{
				PopViewController();
			}
		}

		//動画接続不可
		protected bool IsConnectablePvPServer()
		{
			// Registered with PvPReadyHelper while the modal is open; returning false blocks
			// automatic Live server connection, and Destroy unregisters it.
			Debug.LogError("モーダルナビゲーション中はLiveサーバーに接続不可.");
			return false;
		}

		protected void AddCloseButton()
		{
			// The first action dismisses the modal and the second pops one screen, matching the
			// back-key behaviour.
			mClose_btn = new ModalCloseButton(()=>
			{
				Dismiss();
			}, ()=>
			{
				PopViewController();
			});
			mView_mc.addChild(mClose_btn);
		}

		void RemoveCloseButton()
		{
			if (mClose_btn != null)
			{
				mClose_btn.Destroy();
				mView_mc.removeChild(mClose_btn);
				mClose_btn = null;
			}
		}
	}
}
