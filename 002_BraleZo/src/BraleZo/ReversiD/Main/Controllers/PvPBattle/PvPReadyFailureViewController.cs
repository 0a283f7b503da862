/*
 * Shows why a PvP ready attempt failed and offers a single way out. Both the view's close callback
 * and an allowed back-key press call CloseReady(false). Appear also resets the sleep timeout to
 * the system setting. Disappear and Destroy remove the view and unregister the back handler.
 */
using UnityEngine;

using pumpkin.display;

using BraleZo.ReversiD.Main.Helpers;
using BraleZo.ReversiD.Main.Views.PvPBattle;
using BraleZo.ReversiD.Services;
using BraleZo.ReversiD.Main.Models;

namespace BraleZo.ReversiD.Main.Controllers.PvPBattle
{
	public class PvPReadyFailureViewController : AbstractPvPReadyViewController
	{
#region Fields

		/// <summary>
		/// Stored unchanged and handed to the failure view, which decides what to display for it.
		/// </summary>
		private PvPFailureReason mReason;

		private PvPReadyFailureView mFailureView_mc = null;



#endregion
	
#region Constructors

		public PvPReadyFailureViewController(DisplayObjectContainer container, PvPReadyType readyType, PvPFailureReason reason) : base(container)
		{
			Content = Content.PVP_READY_FAILED;
			Title = "対戦準備 失敗";

			ReadyType = readyType;
			mReason = reason;
		}

#endregion
	
#region Methods

		public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
		{
			base.Appear(animated, destinationContent, navigationOptions);

			AddFailureView();

			HardKeyInputService.Instance.RegisterBackEvent(OnBackEvent);

			// The invite screen sets NeverSleep; this screen sets the sleep timeout back to the
			// system setting.
			Screen.sleepTimeout = SleepTimeout.SystemSetting;
		}

		public override void Disappear(bool animated)
		{
			RemoveFailureView();

			HardKeyInputService.Instance.UnregisterBackEvent(OnBackEvent);

			base.Disappear(animated);
		}

		public override void Destroy()
		{
			RemoveFailureView();

			HardKeyInputService.Instance.UnregisterBackEvent(OnBackEvent);

			base.Destroy();
		}

		private void AddFailureView()
		{
			// Removes any existing failure view first, so a repeated Appear leaves only one on the
			// stage.
			RemoveFailureView();

			mFailureView_mc = new PvPReadyFailureView(ReadyType, mReason, () => {
				//終了
				CloseReady(false);
			});

			mView_mc.addChild(mFailureView_mc);
		}

		private void RemoveFailureView()
		{
			// The null check makes removal a no-op when Disappear has already run before Destroy.
			if (mFailureView_mc != null)
			{
				mFailureView_mc.Destroy();
				mView_mc.removeChild(mFailureView_mc);
				mFailureView_mc = null;
			}
		}

		private void OnBackEvent (object sender, HardKeyBackEventArgs args)
		{
			if (HardKeyBackable.BackablePvPReadyNavigation())
			{
				//終了
				CloseReady(false);
			}
		}
#endregion
	}
}
