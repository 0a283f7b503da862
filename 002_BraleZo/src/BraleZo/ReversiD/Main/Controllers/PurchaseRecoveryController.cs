/*
 * Runs a one-shot recovery for a purchase transaction left in progress and reports the outcome
 * once through a bool callback. Create builds the controller and calls Appear, which asks
 * PurchaseHelper for the purchasing status. If recovery is possible, the user confirms through an
 * alert, then PurchaseHelper.Recovery runs. That leads to a success alert, a Sakasho error alert,
 * a nothing-to-recover result, or a hand-off to PurchaseSyncRetryController when the sync fails.
 * The stage is locked while a request is pending and unlocked whenever an alert waits for the
 * user. Each path ends in Complete, which fires the callback; the wrapper built in Create then
 * destroys the controller.
 */
using System;
using UnityEngine;
using pumpkin.display;
using pumpkin.events;
using pumpkin.geom;
using pumpkin.text;
using pumpkin.utils;
using BraleZo.ReversiD.Main;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Main.Helpers;
using BraleZo.ReversiD.Main.Views;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Services;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Alerts;

namespace BraleZo.ReversiD.Main.Controllers
{
    /// <summary>
    /// 購入中のトランザクションのリカバリ制御
    /// </summary>
    public class PurchaseRecoveryController : AppViewController 
    {
        /// <summary>
        /// 結果を座して待つかどうか意図されたオプション値
        /// </summary>
        private bool mLockOnCompleted;
        /// <summary>
        /// 完了後コールバック
        /// </summary>
        private Action<bool> mCompleteCallback;


        /// <summary>
        /// Only stores the options; the recovery sequence itself starts in Appear.
        /// </summary>
        public PurchaseRecoveryController(DisplayObjectContainer container, bool lockOnCompleted, Action<bool> completeCallback) : base(container)
        {
            this.mLockOnCompleted = lockOnCompleted;
            this.mCompleteCallback = completeCallback;
        }

        public static PurchaseRecoveryController Create(DisplayObjectContainer container, bool lockOnCompleted, Action<bool> completeCallback)
        {
            // The local is declared as null first because C# rejects a lambda that reads a local
            // inside that local's own initializer, and the wrapper needs the controller to destroy
            // it.
            PurchaseRecoveryController controller = null;
            controller = new PurchaseRecoveryController(
                container,
                lockOnCompleted,
                (isRecovered) =>
                {
                    if(completeCallback != null)
                    {
                        completeCallback(isRecovered);
                    }
                    // Destroy runs after the caller's callback, so the caller handles the result
                    // while the controller is still alive.
                    controller.Destroy();
                }
            );
            // Appear starts the sequence. If PurchaseHelper answers before returning, the callback
            // and Destroy can run before Create returns.
            controller.Appear(true);
            return controller;
        }

        #region view life cycle

        public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
        {
            base.Appear(animated, destinationContent, navigationOptions);
            CheckPurchasingStatus();
        }
        public override void Disappear(bool animated)
        {
            base.Disappear(animated);
        }
        public override void Destroy()
        {
            base.Destroy();
        }
        #endregion view life cycle


        #region シーケンス -------------------

        /// <summary>
        /// リカバリ中かどうかの確認
        /// </summary>
        private void CheckPurchasingStatus()
        {
            // Input stays locked while the status query is outstanding; the confirm alert or
            // Complete settles the lock afterwards.
            LockStage();

            PurchaseHelper.CheckPurchassingStatus((bool canRecovery) => 
            {
                if(canRecovery)
                {
                    ShowStartRecoveryConfirmAlert();
                }
                else
                {
                    Complete(false);
                }
            });
        }

        /// <summary>
        /// リカバリ開始確認アラートの表示
        /// </summary>
        private void ShowStartRecoveryConfirmAlert()
        {
            // The confirm alert needs user input, so the lock taken in CheckPurchasingStatus is
            // released first.
            UnlockStage();

            AlertsFactory.CreateRecoveryPurchaseConfirm(mContainer_mc.stage, (alert, index) => {
                // The handler ignores which button closed the alert; any dismissal starts
                // recovery.
                Recovery();
            });
        }

        /// <summary>
        /// SakashoからのealStore購入情報を元に購入処理をリカバリ
        /// </summary>
        private void Recovery()
        {
            // Locks again for the recovery request, which answers through one of three callbacks
            // below.
            LockStage();

            Debug.Log("購入処理中のトランザクションのリカバリ実行");
            PurchaseHelper.Recovery(
            // 購入処理中のトランザクションのリカバリ
            (bool isRecovered) =>
            {
                // Unlocks before branching; if mLockOnCompleted is set, Complete locks again
                // before notifying.
                UnlockStage();
                if(isRecovered)
                {
                    Debug.Log("購入処理中のトランザクションのリカバリ 成功");
                    ShowRecoveryCompleteAlert();
                }
                else
                {
                    Debug.Log("購入処理中のトランザクションでリカバリするものがなかった");
                    Complete(false);
                }
            },
            // Sakashoがエラーを返した場合
            (sakashoError) =>
            {
                Debug.Log("購入処理中のトランザクションのリカバリでSakashoがエラーを返した.");
                // ShowRecoveryErrorAlert unlocks the stage itself before showing the alert.
                ShowRecoveryErrorAlert(sakashoError);
            },
            // 同期がエラーを返した場合
            (syncAPIError) =>
            {
                Debug.Log("購入処理中のトランザクションのリカバリで購入データの同期に失敗.");
                // A failed sync is handed to a PurchaseSyncRetryController instead of ending here.
                RetrySync(syncAPIError);
            });
        }

        /// <summary>
        /// 同期リトライ
        /// </summary>
        private void RetrySync(APIError apiError)
        {
            // The retry controller is created with lockOnCompleted false and reports the synced
            // model, or null when nothing was pending.
            PurchaseSyncRetryController.Create(mContainer_mc, false, (ImmutablePurchaseSyncModel result) => 
            {
                // A retry that syncs a pending purchase yields a model, giving Complete(true); a
                // null result gives Complete(false).
                Complete(result != null);
            });
        }

        /// <summary>
        /// リカバリ完了アラート
        /// </summary>
        private void ShowRecoveryCompleteAlert()
        {
            UnlockStage();

            AlertsFactory.CreateRecoveryPurchaseSuccess(mContainer_mc.stage, (alert, index) => 
            {
                // Only this success alert reports true; every other path reports false or defers
                // to the retry result.
                Complete(true);
            });
        }

        /// <summary>
        /// リカバリ失敗の旨をエラーアラート
        /// </summary>
        private void ShowRecoveryErrorAlert(SakashoError sakashoError)
        {
            Debug.LogError(sakashoError.ErrorCode);
            UnlockStage();

            AlertsFactory.CreateSakashoError(mContainer_mc.stage, sakashoError, (sender, index) => 
            {
                // A Sakasho error always reports false once its alert is closed.
                Complete(false);
            }, "閉じる");
        }

        /// <summary>
        /// 完了処理
        /// </summary>
        private void Complete(bool isRecovered)
        {
            // 結果を通知する前に一時的に lock するかどうかオプション値
            if(mLockOnCompleted)
            {
                // With mLockOnCompleted, the stage is still locked when the callback fires and the
                // caller must unlock it; otherwise it is unlocked first.
                LockStage();
            }
            else
            {
                UnlockStage();
            }

            // 通知
            if(mCompleteCallback != null) 
            {
                mCompleteCallback(isRecovered);
                // Clearing the field turns any later Complete call into a no-op, so the result is
                // reported at most once.
                mCompleteCallback = null;
            }
        }
        #endregion シーケンス -------------------


        #region Lockのユーティリティ

        private void LockStage()
        {
            // Every lock in this class goes through this helper with the same arguments, so they
            // all match the single UnlockStage call.
            ApplicationUtils.LockStage(mContainer_mc.stage, true, true, false);
        }
        
        private void UnlockStage()
        {
            ApplicationUtils.UnlockStage(mContainer_mc.stage);
        }
        
        private bool LockedStage
        {
            get { return ApplicationUtils.LockedStage(mContainer_mc.stage); }
        }

        #endregion Lockのユーティリティ
    }
}
