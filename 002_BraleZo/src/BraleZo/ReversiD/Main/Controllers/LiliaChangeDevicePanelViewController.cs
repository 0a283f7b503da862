/*
 * Shows a single change-device panel inside the shared Lilia nav frame and closes it when the
 * panel asks to close or the hardware back key is pressed. Create builds the controller and calls
 * Appear at once. Once the base appear task runs, the back key is registered and the panel is
 * shown. StartClose unregisters the back key before Close. Close leads to the callback built in
 * Create, which destroys the controller and then notifies the caller.
 */
namespace BraleZo.ReversiD.Main.Controllers
{
	using System;
	using UnityEngine;
	using pumpkin.display;
	using BraleZo.ReversiD.Alerts;
	using BraleZo.ReversiD.Assets;
	using BraleZo.ReversiD.Common;
	using BraleZo.ReversiD.Main.Helpers;
	using BraleZo.ReversiD.Main.Models;
	using BraleZo.ReversiD.Main.Views;
	using BraleZo.ReversiD.Main.Views.LiliaNav;
	using BraleZo.ReversiD.Models;
	using BraleZo.ReversiD.Prefs;
	using BraleZo.ReversiD.Services;
	using BraleZo.ReversiD.Utils;
	using BraleZo.ReversiD.Views;

	public class LiliaChangeDevicePanelViewController : AbstractLiliaNavPanelViewController
	{
		private LiliaChangeDevicePanelView mPanel_mc = null;
		
		private LiliaChangeDevicePanelViewController(DisplayObjectContainer container, float delay, Action closeCallback)
			: base(container, delay, closeCallback) { }
		
		#region Static Member
		
		public static LiliaChangeDevicePanelViewController Create(DisplayObjectContainer container, Action closeCallback)
		{
			LiliaChangeDevicePanelViewController controller = null;
			// The lambda captures the local variable, so it sees the instance assigned on this
			// same line by the time it is invoked. It destroys the controller before running the
			// caller's callback, which may be null.
			controller = new LiliaChangeDevicePanelViewController(container, 0.1f, () => {
				controller.Destroy();
				controller = null;
				if (closeCallback != null){
					closeCallback.Invoke();
				}
			});
			controller.Appear(true);
			return controller;
		}
		#endregion
		
		#region Override Method

		public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
		{
			base.Appear(animated, destinationContent, navigationOptions);
			// Back-key registration and Show both happen inside the appear task, so back presses
			// reach this controller only after that task runs.
			StartAppearTask(() => {
				HardKeyInputService.Instance.RegisterBackEvent(OnHardKeyBackEvent);
				mPanel_mc.Show();
			});
		}

		public override void Disappear(bool animated)
		{
			base.Disappear(animated);
		}
		
		public override void Destroy()
		{
			base.Destroy();
		}
		
		protected override void AddView()
		{
			// Removing any existing panel first means a repeated AddView replaces the panel rather
			// than stacking a second one.
			RemoveView();

			// The incentive flag is read once, when the view is built, and is fixed for that
			// panel.
			bool isIncentive = TutorialHelper.AvailableChangeDeviceIncentive;
			this.mPanel_mc = new LiliaChangeDevicePanelView(isIncentive, StartClose);
			mView_mc.addChild(mPanel_mc);
		}
		protected override void RemoveView()
		{
			if (mPanel_mc != null){
				mPanel_mc.Destroy();
				mView_mc.removeChild(mPanel_mc);
				mPanel_mc = null;
			}
		}
		
		protected override void OnHardKeyBackEvent(object sender, HardKeyBackEventArgs args)
		{
			// A back press while an alert is active is ignored here, so it does not close the
			// panel underneath the alert.
			if (!Alert.IsActive){
				StartClose();
			}
		}

		protected void StartClose()
		{
			HardKeyInputService.Instance.UnregisterBackEvent(OnHardKeyBackEvent);
			Close();
		}
		#endregion
	}
}
