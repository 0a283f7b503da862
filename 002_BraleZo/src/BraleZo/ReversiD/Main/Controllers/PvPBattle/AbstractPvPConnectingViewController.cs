/*
 * Base for PvP screens that wait on a connection, showing a countdown view with hints while
 * waiting. Appear adds the connecting view and registers the hardware back key, and Disappear and
 * Destroy remove both. When the countdown runs out, the wait ends as a TIMEOUT failure. The view's
 * cancel action, like a permitted back key press, cancels the search through the ready navigation
 * controller.
 */
using UnityEngine;
using pumpkin.display;
using pumpkin.events;
using pumpkin.geom;
using pumpkin.text;
using BraleZo.ReversiD;
using BraleZo.ReversiD.Main;
using BraleZo.ReversiD.Main.Helpers;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Main.Views.PvPBattle;
using BraleZo.ReversiD.Main.PvP;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Services;

namespace BraleZo.ReversiD.Main.Controllers.PvPBattle
{
	/// <summary>
	/// PvP - 通信控え
	/// </summary>
    public abstract class AbstractPvPConnectingViewController : AbstractPvPReadyViewController
	{
        /// <summary>
        /// Default wait length used when a subclass passes no timeout of its own.
        /// </summary>
        public const int TIMEOUT_SECONDS_CONNECTING = 30;

        private ConnectingView mConnectingView_mc;
		private int mTimeoutSeconds = TIMEOUT_SECONDS_CONNECTING;

		public AbstractPvPConnectingViewController(DisplayObjectContainer container, PvPReadyType readyType, int timeoutSeconds = TIMEOUT_SECONDS_CONNECTING) : base(container)
		{
			Content = Content.PVP_INVITE;
			Title = "通信中";
			ReadyType = readyType;
			// Replaces the field's default with the constructor argument, which the countdown
			// later uses.
			mTimeoutSeconds = timeoutSeconds;
		}

		public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
		{
			base.Appear(animated, destinationContent, navigationOptions);
			AddConnectingView();
			HardKeyInputService.Instance.RegisterBackEvent(OnBackEvent);
		}
		
		public override void Disappear(bool animated)
		{
			RemoveConnectingView();
			HardKeyInputService.Instance.UnregisterBackEvent(OnBackEvent);
			base.Disappear(animated);
		}

		public override void Destroy()
		{
			// Disappear may already have removed the view; the null check in RemoveConnectingView
			// makes this call a no-op then.
			RemoveConnectingView();
			HardKeyInputService.Instance.UnregisterBackEvent(OnBackEvent);
			base.Destroy();
		}

		/// <summary>
        /// ConnectingViewを削除する
        /// </summary>
        protected void RemoveConnectingView()
        {
            if(mConnectingView_mc != null)
            {
                // The view is destroyed before being detached, and the field is nulled so a later
                // call skips it.
                mConnectingView_mc.Destroy();
                mView_mc.removeChild(mConnectingView_mc);
                mConnectingView_mc = null;
            }
        }

		/// <summary>
        /// 通信中画面を追加する
        /// </summary>
        private void AddConnectingView()
        {
            // Clears any earlier view so a repeated Appear does not leave two countdown views in
            // place.
            RemoveConnectingView();

            // The first callback fires when the countdown ends and reports a timeout; the second
            // cancels the search.
            mConnectingView_mc = new ConnectingView
            (
                () =>
                {
					TimeoutReady();
                },
                () =>
                {
					CancelReady();
                }
            );
            mView_mc.addChild(mConnectingView_mc);
            
            // The countdown length is the constructor's timeout, 30 by default.
            mConnectingView_mc.StartCountDown(mTimeoutSeconds);
            mConnectingView_mc.StartHint(HintType.PVP, 604f);
        }


		#region ハードキーイベント
		/// <summary>
		/// ハードウェアキーが押下された際のリスナ登録メソッド
		/// </summary>
		private void OnBackEvent(object sender, HardKeyBackEventArgs args)
		{
			// The back key cancels only when the navigation reports that backing out is allowed;
			// otherwise the press is ignored.
			if(HardKeyBackable.BackablePvPReadyNavigation())
			{
				CancelReady();
			}
		}
		#endregion ハードウェアキーイベント
	}
}
