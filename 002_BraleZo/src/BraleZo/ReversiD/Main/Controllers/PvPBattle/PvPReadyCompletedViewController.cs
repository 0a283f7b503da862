/*
 * Shows a match-established screen whose button hands control back through a completion callback
 * given to the constructor. Appear builds a fresh ReadyCompletedView, and the view's button calls
 * Complete, which runs the callback once and drops it. Disappear and Destroy remove the view and
 * also drop the callback, so a tap that arrives after the screen has left does nothing.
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
    public class PvPReadyCompletedViewController : AbstractPvPReadyViewController
    {
        /// <summary>
        /// Cleared after its first call and again on Disappear or Destroy, so it fires at most once
        /// per instance.
        /// </summary>
        System.Action mCompleteCallback;

        ReadyCompletedView mCompleted_mc;

        /// <summary>
        /// コンストラクタ.
        /// </summary>
        /// <param name="container">このコントローラが管理する Viewの親 Container.</param>
        public PvPReadyCompletedViewController(DisplayObjectContainer container,
                                               System.Action completeCallback
                                              ) : base(container)
        {
            Content = Content.PVP_INVITE;
            this.Title = "対戦成立";

            this.mCompleteCallback = completeCallback;
        }

        /// <summary>
        /// ビュー表示.
        /// </summary>
        /// <param name="animated">アニメーション.</param>
        /// <param name="destinationContent">このコントローラが登場した際の、遷移元のコンテンツID</param>
        public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
        {
            base.Appear(animated, destinationContent);

            AddCompletedView();
        }

        /// <summary>
        /// ビュー非表示.
        /// </summary>
        /// <param name="animated">アニメーション.</param>
        public override void Disappear(bool animated)
        {
            RemoveCompletedView();

            base.Disappear(animated);

            // Dropped after the base teardown so a late callback from the view finds null in
            // Complete.
            mCompleteCallback = null;
        }

        /// <summary>
        /// このコントローラを / このコントローラが管理する Viewを破棄.
        /// </summary>
        public override void Destroy()
        {
            RemoveCompletedView();

            mCompleteCallback = null;

            base.Destroy();
        }

        #region private method

        void AddCompletedView()
        {
            // Removes a view left from an earlier Appear so only one is attached at a time.
            RemoveCompletedView();


            mCompleted_mc = new ReadyCompletedView(() =>
            {
                Complete();
            });
            mView_mc.addChild(mCompleted_mc);
        }

        void RemoveCompletedView()
        {
            if (mCompleted_mc != null)
            {
                // Detaches the view and clears the field; a repeated call sees null and skips.
                mView_mc.removeChild(mCompleted_mc);
                mCompleted_mc = null;
            }
        }

        void Complete()
        {
            if (mCompleteCallback != null)
            {
                mCompleteCallback();

                // Cleared after the call so repeated taps cannot trigger the completion twice.
                mCompleteCallback = null;
            }
        }
        #endregion
    }
}
