/*
 * Checks for and recovers unfinished purchases without a screen of its own. Appear goes straight
 * to Complete when the session has no valid UUID. Otherwise it locks the stage, optionally
 * refreshes the session, retries any pending purchase sync and then runs store purchase recovery.
 * Each step records its outcome in IsAPISyncRecoveryed or IsSakashoRecoveryed. Complete unlocks,
 * optionally shows an alert when neither step recovered anything, and passes IsRecoveryed to the
 * result callback.
 */
using BraleZo.ReversiD.Alerts;
using BraleZo.ReversiD.Main.Helpers;
using BraleZo.ReversiD.Main.Models;
using pumpkin.display;
using System;

namespace BraleZo.ReversiD.Main.Controllers
{
    public class PurchaseRecoveryCheckController
    {
        #region Private Variables

        /// <summary>
        /// When true, Appear refreshes the session before any recovery runs.
        /// </summary>
        private bool mRetrieveSessionRequred;
        /// <summary>
        /// When true and nothing was recovered, Complete shows an alert before calling back.
        /// </summary>
        private bool mResultAlertRequired;
        /// <summary>
        /// Cleared by Destroy, after which no result is reported.
        /// </summary>
        private Action<bool> mResultCallback;
        private DisplayObjectContainer mContainer_mc;

        #endregion
        #region Public Methods

        public PurchaseRecoveryCheckController(DisplayObjectContainer container, bool retrieveSessionRequired, bool resultAlertRequired, Action<bool> resultCallback)
        {
            mContainer_mc = container;
            mRetrieveSessionRequred = retrieveSessionRequired;
            mResultAlertRequired = resultAlertRequired;
            mResultCallback = resultCallback;
        }

        /// <summary>
        /// True when either recovery step recovered something.
        /// </summary>
        public bool IsRecoveryed
        {
            get
            {
                return IsSakashoRecoveryed || IsAPISyncRecoveryed;
            }
        }

        public bool IsSakashoRecoveryed { get; private set; }
        public bool IsAPISyncRecoveryed { get; private set; }

        public void Appear()
        {
            if (!Models.UserManager.Instance.Session.HaveValidUUID)
            {
                Complete();
                return;
            }

            ReversiD.Utils.ApplicationUtils.LockStage(mContainer_mc.stage, true, true, false);

            if (mRetrieveSessionRequred)
            {
                RetrieveSession();
            }
            else
            {
                RecoveryPurchaseIfExists();
            }
        }

        public void Disappear(bool animated)
        {
        }

        public void Destroy()
        {
            mResultCallback = null;
        }

        #endregion
        #region Private Methods

        /// <summary>
        /// On a session error no recovery runs, and after the alert the callback receives
        /// IsRecoveryed, which is still false.
        /// </summary>
        private void RetrieveSession()
        {
            LoginHelper loginHelper = new LoginHelper();
            loginHelper.RetrieveSession(false,
                () =>
                {
                    RecoveryPurchaseIfExists();
                },
                (APIError apiError) =>
                {
                    ReversiD.Utils.ApplicationUtils.UnlockStage(mContainer_mc.stage);
                    AlertsFactory.CreateAPIError(mContainer_mc.stage, apiError,
                        (IAlert alert, int index) =>
                        {
                            CallResultCallback();
                        },
                        "閉じる"
                    );
                }
            );
        }

        /// <summary>
        /// Order: pending sync retry first, then store recovery, then Complete.
        /// </summary>
        private void RecoveryPurchaseIfExists()
        {
            CheckUncompletePurchaseSync(() =>
            {
                PurchaseRecoveryController.Create(mContainer_mc.stage, false, (bool isRecoveryed) =>
                {
                    IsSakashoRecoveryed = isRecoveryed;

                    Complete();
                });
            });
        }

        private void CheckUncompletePurchaseSync(Action callback)
        {
            // A non-null result means the pending sync succeeded. The callback is cleared after
            // one use, so store recovery starts only once.
            PurchaseSyncRetryController.Create(mContainer_mc.stage, false, (ImmutablePurchaseSyncModel result) =>
            {
                IsAPISyncRecoveryed = result != null;

                if (callback != null)
                {
                    callback();
                }
                callback = null;
            });
        }

        private void Complete()
        {
            ReversiD.Utils.ApplicationUtils.UnlockStage(mContainer_mc.stage);

            if (mResultAlertRequired && IsRecoveryed != true)
            {
                AlertsFactory.CreatePurchaseRecoveryCheckCompleted(mContainer_mc.stage,
                    (IAlert sender, int index) =>
                    {
                        CallResultCallback();
                    }
                );
            }
            else
            {
                CallResultCallback();
            }
        }

        /// <summary>
        /// Unlocks again because the session error path reaches here without passing through
        /// Complete.
        /// </summary>
        private void CallResultCallback()
        {
            ReversiD.Utils.ApplicationUtils.UnlockStage(mContainer_mc.stage);

            if (mResultCallback != null)
            {
                mResultCallback(IsRecoveryed);
            }
        }

        #endregion
    }
}
