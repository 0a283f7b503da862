/*
 * Shows a waiting-for-opponent screen with a countdown and wires its outcomes to callbacks given
 * to the constructor. Each Appear builds a fresh ConnectingView, starts its countdown from the
 * stored timeout and hooks the device back key. When the countdown ends, the view calls the
 * timeout callback. When the user cancels in the view, or presses the back key while
 * AndroidBackable allows it, the cancel callback runs. Disappear and Destroy both remove the view
 * and unhook the back key, so either path leaves nothing attached.
 */
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Services;
using BraleZo.ReversiD.Main.Events;
using BraleZo.ReversiD.Main.Helpers;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Main.Views.PvPBattle;
using pumpkin.display;
using System;
using UnityEngine;

namespace BraleZo.ReversiD.Main.Controllers.PvPBattle
{
    /// <summary>
    /// PvP 対戦者待機コントローラー.
    /// </summary>
    public class PvPConnectingViewController : AbstractPvPReadyViewController
    {
        /// <summary>
        /// Invoked by the view when its countdown reaches zero; unlike the cancel callback it is
        /// not cleared after use.
        /// </summary>
        System.Action mTimeOutCallback;

        /// <summary>
        /// Set to null after its first call in Cancel, so the view's cancel button and the back key
        /// together still fire it at most once.
        /// </summary>
        System.Action mCancelCallback;

        /// <summary>
        /// Seconds handed to StartCountDown on every Appear, so each showing restarts the full
        /// wait.
        /// </summary>
        int mTimeoutSeconds;

        ConnectingView mConnectingView_mc;

        /// <summary>
        /// コンストラクタ.
        /// </summary>
        /// <param name="container">このコントローラが管理する Viewの親 Container.</param>
        public PvPConnectingViewController(DisplayObjectContainer container,
                                           int timeoutSeconds,
                                           System.Action timeoutCallback,
                                           System.Action cancelCallback
                                          ) : base(container)
        {
            Content = Content.PVP_INVITE;
            this.Title = "通信中";

            this.mTimeoutSeconds = timeoutSeconds;
            this.mTimeOutCallback = timeoutCallback;
            this.mCancelCallback = cancelCallback;
        }

        /// <summary>
        /// ビュー表示.
        /// </summary>
        /// <param name="animated">アニメーション.</param>
        /// <param name="destinationContent">このコントローラが登場した際の、遷移元のコンテンツID</param>
        public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
        {
            base.Appear(animated, destinationContent);

            AddInviteView();
            // Registered on every Appear and unregistered in both Disappear and Destroy, so the
            // handler is live only while the screen is shown.
            HardKeyInputService.Instance.RegisterBackEvent(OnBackEvent);
        }

        /// <summary>
        /// ビュー非表示.
        /// </summary>
        /// <param name="animated">アニメーション.</param>
        public override void Disappear(bool animated)
        {
            RemoveInviteView();
            HardKeyInputService.Instance.UnregisterBackEvent(OnBackEvent);

            base.Disappear(animated);
        }

        /// <summary>
        /// このコントローラを / このコントローラが管理する Viewを破棄.
        /// </summary>
        public override void Destroy()
        {
            RemoveInviteView();
            HardKeyInputService.Instance.UnregisterBackEvent(OnBackEvent);
            base.Destroy();
        }

        #region private method

        void AddInviteView()
        {
            // Clears any view left from an earlier Appear so views are never stacked in mView_mc.
            RemoveInviteView();


            mConnectingView_mc = new ConnectingView(() =>
            {
                mTimeOutCallback();
            },
            () =>
            {
                Cancel();
            });
            mView_mc.addChild(mConnectingView_mc);
            mConnectingView_mc.StartCountDown(
                mTimeoutSeconds
            );
        }

        void RemoveInviteView()
        {
            if (mConnectingView_mc != null)
            {
                // The view's own Destroy runs before it is detached, and the field is cleared so a
                // second call finds null and does nothing.
                mConnectingView_mc.Destroy();
                mView_mc.removeChild(mConnectingView_mc);
                mConnectingView_mc = null;
            }
        }

        void Cancel()
        {
            if (mCancelCallback != null)
            {
                mCancelCallback();
            }
            mCancelCallback = null;
        }

        void OnBackEvent(System.Object sender, HardKeyBackEventArgs args)
        {
            // Cancels only when the navigation currently allows going back; otherwise the key
            // press is ignored.
            if (AndroidBackable.BackablePvPReadyNavigation())
            {
                Cancel();
            }
        }
        #endregion
    }
}
