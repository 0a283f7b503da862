/*
 * Base for purchase screens. On appear it runs one serial coroutine that loads SWF bundles, locks
 * the stage, runs pending purchase recovery, fetches the product list for mProductLabel, the
 * Sakasho age zone and the purchase limit, then unlocks and builds the list view. Subclasses
 * supply extra linkage SWF names, a ready step and the list view, and call Purchase with a row
 * index. Purchase checks the age range first and may detour through birthday input or limit alerts
 * before handing the product to PurchaseHelper. Its callbacks update the shared mAgeRange,
 * mProductList and Purchased state, and closing is reported through Dismiss, which passes
 * Purchased to the dismiss callback at most once.
 */
using BraleZo.ReversiD.Alerts;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Main.Helpers;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Main.Views;
using BraleZo.ReversiD.Prefs;
using BraleZo.ReversiD.Utils;
using pumpkin.display;
using SimpleJSON;
using System;
using System.Collections;
using UnityEngine;

namespace BraleZo.ReversiD.Main.Controllers
{
    /// <summary>
    /// Holds state shared by the appear task, the purchase flow and the error handlers. mAgeRange
    /// and mProductList are filled only by the appear task or the birthday and consumed-yen tasks,
    /// so Purchase and OnPurchaseSuccess rely on one of those having run first.
    /// </summary>
    public abstract class AbstractPurchaseViewController : AppViewController
    {
        #region Public Variables

        /// <summary>
        /// Set after a purchase succeeds or a retried sync succeeds, and it is the value Dismiss
        /// hands to the dismiss callback.
        /// </summary>
        public bool Purchased { get; protected set; }
        /// <summary>
        /// This class only reads it through the owner and never assigns it, so it keeps its default
        /// unless a subclass sets it.
        /// </summary>
        public Content ToContentOnDismiss { get; protected set; }

        #endregion
        #region Protected Variables

        /// <summary>
        /// Receives Purchased and is nulled after its first call, so repeated Dismiss calls report
        /// to the owner only once.
        /// </summary>
        protected Action<bool> mDismissCallback;
        /// <summary>
        /// When false, CompletePurchase does nothing and the screen stays open after a purchase.
        /// </summary>
        protected bool mDismissOnPurchased;

        /// <summary>
        /// Optional sale product. When present, its Label replaces the label passed to the
        /// constructor.
        /// </summary>
        protected ImmutablePurchaseSaleModel mTargetSaleProduct;

        /// <summary>
        /// Filled by RetrievePurchaseList. GetProductAt returns null while it is still null.
        /// </summary>
        protected MutablePurchaseProductListModel mProductList;
        /// <summary>
        /// Product of the purchase in flight. The success handler and the error retry paths read
        /// its Id, Name and Price after the asynchronous call returns.
        /// </summary>
        protected ImmutablePurchaseProductModel mSelectedProduct;

        /// <summary>
        /// Age-zone purchase limits. Both the limit API and the consumed-yen API replace it, and
        /// Purchase reads it with no null check.
        /// </summary>
        protected MutablePurchaseAgeRangeModel mAgeRange;

        /// <summary>
        /// Sent to RetrievePurchaseProductList to choose which products are listed.
        /// </summary>
        protected int mProductLabel;

        /// <summary>
        /// Built by subclasses in AddListView. RemoveListView destroys it, detaches it from
        /// mView_mc and nulls it.
        /// </summary>
        protected PurchaseProductListView mProductListView_mc;

        #endregion
        #region Private Variables

        /// <summary>
        /// Written by RetrieveSakashoAgeZone and sent with the purchase limit request, so the age
        /// zone step must run before RetrievePurchaseLimit.
        /// </summary>
        PurchaseAgeZone mCurrentSakashoAgeZone;

        #endregion
        #region Pubile Methods

        public AbstractPurchaseViewController(
            DisplayObjectContainer container,
            int productLabel,
            ImmutablePurchaseSaleModel saleProduct,
            bool dismissOnPurchased,
            Action<bool> dismissCallback
        ) : base(container)
        {
            mTargetSaleProduct = saleProduct;
            // Example: a sale product with Label 7 makes mProductLabel 7, whatever productLabel
            // was passed.
            mProductLabel = mTargetSaleProduct != null ? mTargetSaleProduct.Label : productLabel;

            mDismissOnPurchased = dismissOnPurchased;
            mDismissCallback = dismissCallback;
        }

        /// <summary>
        /// Dismiss refuses to close while this is true, so a callback that dismisses during a
        /// locked network step is ignored.
        /// </summary>
        public bool LockedStage
        {
            get
            {
                return ApplicationUtils.LockedStage(mContainer_mc.stage);
            }
        }

        public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
        {
            base.Appear(animated, destinationContent, navigationOptions);

            // The navigation bar shows the current user's data before the load sequence starts.
            if (NavigationController != null)
            {
                NavigationController.NavigationBar.UpdateUserData(UserManager.Instance.User);
            }

            StartAppearTask();
        }

        public override void Disappear(bool animated)
        {
            base.Disappear(animated);
            // The list view is torn down on every disappear and rebuilt at the end of the next
            // appear task.
            RemoveListView();
        }

        public override void Destroy()
        {
            RemoveListView();

            base.Destroy();
        }

        #endregion
        #region Protected Methods

        /// <summary>
        /// The steps run strictly in order because each feeds the next: the limit request sends the
        /// age zone, and AddListView needs the product list and the age range.
        /// </summary>
        protected void StartAppearTask()
        {
            StopAppearTask();

            mAppearTask = Routine.Serial(
                ReadyTask(),
                LoadSwfTask(),
                Routine.Func(() =>
                {
                    // The stage is locked for the network steps, so input is blocked until the
                    // final step unlocks it.
                    LockStage();
                }),
                CheckRecoveryProducts(),
                RetrievePurchaseList(),
                RetrieveSakashoAgeZone(),
                RetrievePurchaseLimit(),
                Routine.Func(() =>
                {
                    UnlockStage();
                    AddListView();
                })
            );

            UnityUtils.StartCoroutine(mAppearTask);
        }

        /// <summary>
        /// Extra linkage SWF names loaded together with LinkageSWF.PURCHASE. The default is null.
        /// </summary>
        protected virtual string[] GetRequiredLinkageSWFName()
        {
            return null;
        }

        /// <summary>
        /// Hook that runs before any bundle is loaded. The default finishes at once.
        /// </summary>
        protected virtual IEnumerator ReadyTask()
        {
            yield break;
        }

        /// <summary>
        /// Unlocks the stage and discards any old list view, so an override can build a fresh one
        /// without leaving two children in mView_mc.
        /// </summary>
        protected virtual void AddListView()
        {
            UnlockStage();
            RemoveListView();
        }

        /// <summary>
        /// Does nothing when no list view exists, so Disappear and Destroy can both call it.
        /// </summary>
        protected virtual void RemoveListView()
        {
            if (mProductListView_mc == null)
            {
                return;
            }

            mProductListView_mc.Destroy();
            mView_mc.removeChild(mProductListView_mc);

            mProductListView_mc = null;
        }

        /// <summary>
        /// Entry point for a list row. An invalid index returns silently. If the age range still
        /// needs a birthday for this price, birthday input runs and the purchase is retried
        /// afterwards. If the limit check fails, an alert is shown and nothing is bought. Otherwise
        /// the stage is locked and PurchaseHelper runs the store purchase.
        /// </summary>
        protected void Purchase(int selectedProductIndex)
        {
            ImmutablePurchaseProductModel targetModel = GetProductAt(selectedProductIndex);
            if (targetModel == null)
            {
                return;
            }

            if (mAgeRange.IsSetAgeRequired(targetModel.Price))
            {
                PresentInputBirthdayController(selectedProductIndex);
            }
            else
            {
                PurchaseDisableReason disableReason = mAgeRange.ValidatePurchase(targetModel.Price);
                if (disableReason != PurchaseDisableReason.OK)
                {
                    AlertsFactory.CreatePurchaseProductLimitOverAlert(mContainer_mc.stage, mAgeRange);
                    return;
                }
                
                // Stays locked until a callback below unlocks it, either directly or through the
                // error handlers.
                LockStage();

                // Kept in a field because the callbacks and the retries run after this method
                // returns.
                mSelectedProduct = targetModel;
                PurchaseHelper.Purchase(mSelectedProduct,
                    (ImmutablePurchaseSyncModel syncData) =>
                    {
                        OnPurchaseSuccess(syncData);
                    },
                    (string cancelResult) =>
                    {
                        // A cancel only unlocks the stage, and the screen stays open.
                        UnlockStage();
                    },
                    (SakashoError sakashoError) =>
                    {
                        // A response code of 511 goes to purchase recovery after the error alert
                        // closes.
                        if (sakashoError.ResponseCode == 511)
                        {
                            RecoverySakashoError(sakashoError);
                        }
                        else if (sakashoError.ErrorCode == "MONTHLY_TOTAL_AMOUNT_OVER")
                        {
                            OnSakashoError(sakashoError, () =>
                            {
                                StartSetConsumedYenTask(mSelectedProduct.Price, sakashoError);
                            });
                        }
                        else if (sakashoError.ErrorCode == "EXCEEDED_PRODUCT_QUANTITY_LIMIT")
                        {
                            OnSakashoError(sakashoError, () =>
                            {
                                JSONClass json = PurchaseSyncAPI.CreateRequestParams(
                                    mSelectedProduct.Id,
                                    mSelectedProduct.Name,
                                    mSelectedProduct.Price,
                                    0
                                );
                                RetrySync(json);
                            });
                        }
                        else
                        {
                            OnSakashoError(sakashoError);
                        }
                        
                    },
                    (APIError syncAPIError) =>
                    {
                        // A sync failure shows the API error and then retries the sync from the
                        // request already stored in UserPrefs.
                        OnPurchaseSyncError(syncAPIError);
                    }
                );
            }
        }

        /// <summary>
        /// Adds the price to the local monthly amount, so later limit checks on this screen count
        /// it. Example: 1000 already spent plus a 500 product gives 1500.
        /// </summary>
        protected virtual void OnPurchaseSuccess(ImmutablePurchaseSyncModel syncData)
        {
            UnlockStage();
            Purchased = true;

            mAgeRange.ChangeMonthlyAmount(mAgeRange.MonthlyAmount + mSelectedProduct.Price);
            // Marks the product as bought, swaps in the new sale list, then refreshes the existing
            // view in place.
            mProductList.SyncPurchase(mSelectedProduct.Id, syncData.NewSaleList);
            mProductListView_mc.Update();
        }

        /// <summary>
        /// Without a closeCallback, closing the alert falls back to CompletePurchase.
        /// </summary>
        protected void ShowStarPiecePurchasedAlert(Action closeCallback)
        {
            AlertsFactory.CreateStarPiecePurchased(
                mContainer_mc.stage,
                (IAlert alert, int index) =>
                {
                    if (closeCallback != null)
                    {
                        closeCallback();
                    }
                    else
                    {
                        CompletePurchase();
                    }
                });
        }

        /// <summary>
        /// Closes only when the owner asked to dismiss on purchase.
        /// </summary>
        protected void CompletePurchase()
        {
            if (mDismissOnPurchased == false)
            {
                return;
            }

            Dismiss();
        }

        /// <summary>
        /// Ignored while the stage is locked. The callback is nulled after use, so the owner is
        /// told only once.
        /// </summary>
        protected void Dismiss()
        {
            if (LockedStage)
            {
                return;
            }

            if (mDismissCallback != null)
            {
                mDismissCallback(Purchased);
            }
            mDismissCallback = null;
        }

        /// <summary>
        /// Index 0 and index 1 map to the two law web views. Any other index logs an error and
        /// presents Content.UNKNOWN.
        /// </summary>
        protected void PresentWebViewController(int index)
        {
            Content targetContent = Content.UNKNOWN;

            switch (index)
            {
                case 0:
                    targetContent = Content.WEBVIEW_LAW;
                    break;

                case 1:
                    targetContent = Content.WEBVIEW_PURCHASE_LAW;
                    break;

                default:
                    Debug.LogError("Invalid index.");
                    break;
            }

            PresentModalWebViewController(mContainer_mc.stage, targetContent);
        }

        protected void LockStage()
        {
            ApplicationUtils.LockStage(mContainer_mc.stage, true, true, false);
        }

        protected void UnlockStage()
        {
            ApplicationUtils.UnlockStage(mContainer_mc.stage);
        }

        #endregion
        #region Private Methods

        /// <summary>
        /// Waits by polling a flag that the completion callback clears. The first callback locks
        /// the stage while the bundles load.
        /// </summary>
        IEnumerator LoadSwfTask()
        {
            bool wait = true;
            LoadSwfBundles(() =>
            {
                LockStage();
            }, () =>
            {
                wait = false;
            }, LinkageSWF.PURCHASE, GetRequiredLinkageSWFName()
            );
            while (wait)
            {
                yield return null;
            }
        }

        /// <summary>
        /// Runs pending purchase recovery before the product list is fetched. Only completion
        /// matters here, and the recovered flag is ignored.
        /// </summary>
        IEnumerator CheckRecoveryProducts()
        {
            bool waiting = true;

            RecoveryIfRequired(
                true,
                (bool isRecovered) =>
                {
                    waiting = false;
                }
            );

            while (waiting)
            {
                yield return null;
            }
        }

        private void RecoveryIfRequired(bool lockOnComplete, Action<bool> completeCallback)
        {
            PurchaseRecoveryController.Create(mContainer_mc, lockOnComplete, (bool isRecoveryed) =>
            {
                completeCallback(isRecoveryed);
            });
        }

        /// <summary>
        /// On success the list is stored and the wait ends. On either error the flag is left set,
        /// so this step does not finish by itself; the error handlers call StopAppearTask and show
        /// an alert.
        /// </summary>
        IEnumerator RetrievePurchaseList()
        {
            bool waiting = true;
            PurchaseHelper.RetrievePurchaseProductList(
                mProductLabel,
                (MutablePurchaseProductListModel list) =>
                {
                    mProductList = list;
                    waiting = false;

                },
                (SakashoError sakashoError) =>
                {
                    OnSakashoError(sakashoError);
                },
                (APIError apiError) =>
                {
                    OnAPIError(apiError);
                }
            );

            while (waiting)
            {
                yield return null;
            }
        }

        /// <summary>
        /// Uses the same polling pattern and stores the age zone for RetrievePurchaseLimit.
        /// </summary>
        IEnumerator RetrieveSakashoAgeZone()
        {
            bool waiting = true;

            PurchaseHelper.GetSakashoAgeZone(
                (PurchaseAgeZone result) =>
                {
                    mCurrentSakashoAgeZone = result;
                    waiting = false;
                },
                (SakashoError sakahoError) => {
                    OnSakashoError(sakahoError);
                }
            );

            while (waiting)
            {
                yield return null;
            }
        }

        /// <summary>
        /// Sends the stored age zone to the limit API and replaces mAgeRange with the result.
        /// </summary>
        IEnumerator RetrievePurchaseLimit()
        {
            bool waiting = true;

            PurchaseLimitAPI limitAPI = new PurchaseLimitAPI(UserManager.Instance.Session);
            limitAPI.RegisterCallback(
                (AppAPI sender, MutablePurchaseAgeRangeModel ageRange) =>
                {
                    mAgeRange = ageRange;

                    waiting = false;
                },
                (AppAPI sender, APIError error) =>
                {
                    OnAPIError(error);
                }
            );

            limitAPI.Send(mCurrentSakashoAgeZone);

            while (waiting)
            {
                yield return null;
            }
        }

        /// <summary>
        /// The controller is captured in its own callback so it can destroy itself once input ends.
        /// On cancel, it is only destroyed.
        /// </summary>
        private void PresentInputBirthdayController(int targetProductIndex)
        {
            PurchaseInputBirthdayController controller = null;
            controller = new PurchaseInputBirthdayController(mContainer_mc,
                (bool completed, int year, int month) =>
                {
                    if (completed)
                    {
                        CompleteInputBirthday(targetProductIndex, year, month);
                    }

                    controller.Destroy();
                    controller = null;
                }
            );

            controller.Appear(true);
        }

        /// <summary>
        /// Year and month must both be positive. If either is 0, a fixed alert is shown and the
        /// purchase does not continue.
        /// </summary>
        private void CompleteInputBirthday(int targetProductIndex, int year = 0, int month = 0)
        {
            if (year > 0 && month > 0)
            {
                StartSetBirthdayTask(targetProductIndex, year, month);
            }
            else
            {
                Alert.Create(
                    mContainer_mc.stage,
                    null,
                    "西暦と月を正しく設定してください。",
                    null,
                    "閉じる",
                    "sfx_sys005"
                );
            }
        }

        /// <summary>
        /// After the birthday is saved, the age zone and limit are fetched again, the list is
        /// rebuilt and the same row is retried. In RANGE_2 with a passing limit check, an age range
        /// alert comes first and Purchase runs when it closes. Otherwise Purchase runs at once and
        /// repeats its own checks.
        /// </summary>
        private void StartSetBirthdayTask(int selectedProductIndex, int year, int month)
        {
            StopAppearTask();

            LockStage();
            mAppearTask = Routine.Serial(
                SetBirthdayToSakasho(year, month),
                RetrieveSakashoAgeZone(),
                RetrievePurchaseLimit(),
                Routine.Func(() =>
                {
                    UnlockStage();
                    AddListView();

                    ImmutablePurchaseProductModel targetModel = GetProductAt(selectedProductIndex);
                    if (targetModel == null)
                    {
                        return;
                    }

                    bool purchasable = mAgeRange.ValidatePurchase(targetModel.Price) == PurchaseDisableReason.OK;
                    if (mAgeRange.AgeZone == PurchaseAgeZone.RANGE_2 && purchasable == true)
                    {
                        AlertsFactory.CreateAgeRangeAlert(mContainer_mc.stage, mAgeRange, (IAlert alert, int index) => {
                            Purchase(selectedProductIndex);

                        });
                    }
                    else
                    {
                        Purchase(selectedProductIndex);
                    }

                })
            );

            UnityUtils.StartCoroutine(mAppearTask);
        }

        IEnumerator SetBirthdayToSakasho(int year, int month)
        {
            bool waiting = true;
            PurchaseHelper.SetBirthdayToSakasho(year, month,
                () => {
                    waiting = false;
                },
                (SakashoError sakashoError) =>
                {
                    OnSakashoError(sakashoError);
                }
            );
            while (waiting)
            {
                yield return null;
            }
        }

        /// <summary>
        /// Replaces any running task. After the consumed amount is stored, the list is rebuilt. If
        /// the price still fails the new limit, the limit alert is shown and no purchase is
        /// retried.
        /// </summary>
        private void StartSetConsumedYenTask(int targetPrice, SakashoError sakashoError)
        {
            StopAppearTask();

            LockStage();
            mAppearTask = Routine.Serial(
                                SetConsumedYenToAPI(sakashoError),
                                Routine.Func(() =>
                                {
                                    UnlockStage();
                                    AddListView();

                                    PurchaseDisableReason disableReason = mAgeRange.ValidatePurchase(targetPrice);
                                    if (disableReason != PurchaseDisableReason.OK)
                                    {
                                        AlertsFactory.CreatePurchaseProductLimitOverAlert(mContainer_mc.stage, mAgeRange);
                                    }
                                })
            );

            UnityUtils.StartCoroutine(mAppearTask);
        }

        /// <summary>
        /// Ends at once when there is no error or no detail JSON. Otherwise it reads consumed_yen
        /// from the detail as an int, sends it, and waits for the updated age range.
        /// </summary>
        IEnumerator SetConsumedYenToAPI(SakashoError sakashoError)
        {
            if (sakashoError == null)
            {
                yield break;
            }

            if (sakashoError.ErrorDetailJSON == null)
            {
                Debug.LogError("sakashoError.ErrorDetailJSONがnullです。");
                yield break;
            }

            bool waiting = true;
            PurchaseSetConsumedYenAPI setAPI = new PurchaseSetConsumedYenAPI(UserManager.Instance.Session);
            setAPI.RegisterCallback(
                (AppAPI sender, MutablePurchaseAgeRangeModel range) =>
                {
                    mAgeRange = range;
                    waiting = false;
                },
                (AppAPI sender, APIError apiError) =>
                {
                    OnAPIError(apiError);
                }
            );

            JSONNode nodeJSON = JSONNode.Parse(sakashoError.ErrorDetailJSON);
            setAPI.Send(nodeJSON["consumed_yen"].AsInt);

            while (waiting)
            {
                yield return null;
            }
        }

        /// <summary>
        /// After the alert closes, the stage is locked and recovery runs without locking on
        /// completion. The screen is dismissed only if something was recovered.
        /// </summary>
        private void RecoverySakashoError(SakashoError error)
        {
            OnSakashoError(error, () =>
            {
                LockStage();

                RecoveryIfRequired(
                    false,
                    (bool isRecovered) =>
                    {
                        if (isRecovered)
                        {
                            Dismiss();
                        }
                    }
                );
            });
        }

        /// <summary>
        /// With a request given, it is stored in UserPrefs before the retry controller is created;
        /// without one, UserPrefs is left as it is. A result marks Purchased and dismisses.
        /// </summary>
        private void RetrySync(JSONNode persistantJSON = null)
        {
            if (persistantJSON != null)
            {
                UserPrefs.UncompletePurchaseSyncJSON = persistantJSON;
            }

            PurchaseSyncRetryController.Create(mContainer_mc, false, (ImmutablePurchaseSyncModel result) =>
            {
                Purchased = true;

                Dismiss();
            });
        }

        private void OnPurchaseSyncError(APIError syncAPIError)
        {
            OnAPIError(syncAPIError, () =>
            {
                RetrySync();
            });
        }

        /// <summary>
        /// Logs the code, stops the running task and unlocks before showing the alert. On close, a
        /// given closeCallback runs and nothing else happens; a canceled purchase keeps the screen
        /// open; every other error dismisses.
        /// </summary>
        private void OnSakashoError(SakashoError sakashoError, Action closeCallback = null)
        {
            Debug.LogError("sakashoError.ErrorCode:" + sakashoError.ErrorCode);

            StopAppearTask();

            UnlockStage();

            AlertsFactory.CreateSakashoError(
                mContainer_mc.stage,
                sakashoError,
                (IAlert sender, int index) =>
                {
                    if (closeCallback != null)
                    {
                        closeCallback();
                        return;
                    }

                    if (APIStatusHelper.IsPurchaseCanceled(sakashoError))
                    {
                        return;
                    }

                    Dismiss();
                },
                "閉じる"
            );
        }

        /// <summary>
        /// Same shape as OnSakashoError, without the cancel check, so with no closeCallback it
        /// always dismisses on close.
        /// </summary>
        private void OnAPIError(APIError apiError, Action closeCallback = null)
        {
            UnlockStage();
            StopAppearTask();

            AlertsFactory.CreateAPIError(
               mContainer_mc.stage,
               apiError,
               (IAlert sender, int index) =>
               {
                   if (closeCallback != null)
                   {
                       closeCallback();
                       return;
                   }

                   Dismiss();
               },
               "閉じる"
            );
        }

        /// <summary>
        /// Example: with 3 products, indexes 0 to 2 return a product, and 3 or -1 return null.
        /// </summary>
        private ImmutablePurchaseProductModel GetProductAt(int index)
        {
            if (mProductList == null || index < 0 || mProductList.Count <= index)
            {
                return null;
            }

            return (ImmutablePurchaseProductModel)mProductList[index];
        }

        #endregion
    }
}
