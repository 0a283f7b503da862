/*
 * Shows a panel for one Lilia status bit and, on closing, reports progress for that bit to the
 * server before the controller actually closes. Create stores the bit and calls Appear; the appear
 * task registers the back key and shows the panel. Both the panel's close request and the back key
 * go through StartClose, which unregisters the back key and then calls ProgressStatus. Close runs
 * whether the request succeeds or fails; on failure, it runs only after the error alert is
 * dismissed.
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

	public class LiliaNavPanelViewController : AbstractLiliaNavPanelViewController
	{
		/// <summary>
		/// Fixed at construction; used both to build the panel and as the bit whose progress is
		/// reported.
		/// </summary>
		private LiliaStatusBit mStatusBit;
		private LiliaNavPanelView mPanel_mc = null;
		
		private LiliaNavPanelViewController(DisplayObjectContainer container, LiliaStatusBit statusBit, float delay, Action closeCallback)
			: base(container, delay, closeCallback){ 
			mStatusBit = statusBit;
		}
		
		#region Static Member
		
		public static LiliaNavPanelViewController Create(DisplayObjectContainer container, LiliaStatusBit bit, Action closeCallback)
		{
			LiliaNavPanelViewController controller = null;
			controller = new LiliaNavPanelViewController(container, bit, 0.1f, () => {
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
			// Removing any existing panel first keeps at most one panel in the view.
			RemoveView();
			this.mPanel_mc = new LiliaNavPanelView(mStatusBit, StartClose);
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
			if (!Alert.IsActive){
				StartClose();
			}
		}
		
		protected void StartClose()
		{
			HardKeyInputService.Instance.UnregisterBackEvent(OnHardKeyBackEvent);
			// The progress result is ignored here. The controller closes on success and also on
			// failure, where progress is null.
			ProgressStatus((progress) => {
				Close();
			});
		}
		#endregion

		#region Nav Status

		protected void ProgressStatus(Action<ImmutableLiliaProgressModel> callback)
		{
			// The stage stays locked for the whole request. It is unlocked in both the success and
			// error paths before the callback runs or the error alert appears.
			LockStage();
			UserManager.Instance.ProgressLiliaStatus(
				mStatusBit, "1",
				(progress) => {
					UnlockStage();
					callback(progress);
				},
				(apiError) => {
					UnlockStage();
					AlertsFactory.CreateAPIError(mContainer_mc, apiError, 
						(alert, index) => {
							// On error the callback receives null, so any callback passed to
							// ProgressStatus must accept a null progress.
							callback(null);
						}, "閉じる");
				}
			);
		}
		#endregion
	}
}
