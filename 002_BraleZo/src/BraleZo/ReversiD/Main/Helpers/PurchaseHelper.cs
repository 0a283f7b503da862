/*
 * Wraps the Sakasho payment and birthday SDK calls and the server purchase-sync API for in-app
 * purchases. A purchase runs SakashoPayment.Purchase, then the private SyncPurchase overloads,
 * which build request parameters from the returned balance, save them to UserPrefs and send them
 * to PurchaseSyncAPI. Recovery feeds a recovered balance into the same path, and
 * SyncUncompletePurchase resends parameters that were saved but never confirmed. The static
 * mIsRunning flag is shared by Purchase, CheckPurchassingStatus and Recovery so that only one of
 * them runs at a time, and each clears it in its completion callbacks. The product list is paged
 * through GetPurchaseList before the sale list is fetched.
 */
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Logger;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Prefs;
using System;
using UnityEngine;

namespace BraleZo.ReversiD.Main.Helpers
{
    /// <summary>
    /// 購入ヘルパー.
    /// </summary>
    public static class PurchaseHelper
    {
        /// <summary>
        /// 購入処理中かどうか.
        /// </summary>
        static bool mIsRunning = false;

        /// <summary>
        /// 削除.
        /// </summary>
        public static void Destroy()
        {
        }

        /// <summary>
        /// 購入商品一覧の取得.
        /// </summary>
        /// <param name="label">Label.</param>
        /// <param name="success">Success.</param>
        /// <param name="failure">Failure.</param>
        public static void RetrievePurchaseProductList(int label, Action<MutablePurchaseProductListModel> success, Action<SakashoError> failure, Action<APIError> apiFailure)
        {
            // Products are fetched first, starting at page 1 with an empty array. The sale list is
            // requested only after every page has arrived, and both results go into one
            // MutablePurchaseProductListModel. A product-page error goes to failure and a
            // sale-list error goes to apiFailure, so callers need both handlers.
            GetPurchaseList(label, new SimpleJSON.JSONArray(), 1, (jsonArray) =>
            {
                RetrieveSaleList(
                    (saleList) =>
                    {
                        var productList = new MutablePurchaseProductListModel(jsonArray, saleList);
                        success(productList);
                    },
                    (apiError) =>
                    {
                        apiFailure(apiError);
                    });
            }, (sakashoError) =>
            {
                failure(sakashoError);
            });
        }

        /// <summary>
        /// 購入.
        /// </summary>
        /// <param name="product">Product.</param>
        /// <param name="success">Success.</param>
        /// <param name="cancel">Cancel.</param>
        /// <param name="failureSakasho">Sakasho API Failure</param>
        /// <param name="failureSync">Sync API Failure</param>
        public static void Purchase(ImmutablePurchaseProductModel product, Action<ImmutablePurchaseSyncModel> success, Action<string> cancel, Action<SakashoError> failureSakasho, Action<APIError> failureSync)
        {
            // When another purchase, status check or recovery holds the flag, this refuses through
            // cancel with a user-facing message, not through a failure callback, and leaves the
            // flag untouched.
            if (mIsRunning) {
                cancel("現在、購入できません。購入に関するなんらかの処理が走っているため、時間をおいて再度お試しください。");
                return;
            }
            mIsRunning = true;

            SakashoPayment.Purchase(
                    product.Id
                    , 1
                    , 2
                    , new SakashoSystemCallback.OnSuccess((data) =>
            {
                // Logs the price as soon as the store purchase succeeds and before the server
                // sync, so a later sync failure does not undo the log.
                FoxLogger.SendPurchase(product.Price);

                var purchased = new ImmutableSakashoPurchasedModel(product.Id, data);
                // The store charge has already succeeded here. SyncPurchase saves the sync
                // parameters before sending, so if this sync fails SyncUncompletePurchase can
                // resend it later. A null LastBalance skips the sync and reports success with
                // null.
                SyncPurchase(product, purchased.LastBalance, (syncData) =>
                {
                    mIsRunning = false;
                    success(syncData);
                }, (apiError) =>
                {
                    mIsRunning = false;
                    failureSync(apiError);
                });
            }), new SakashoSystemCallback.OnError((sakashoError) =>
            {
                mIsRunning = false;
                Debug.LogWarning("購入失敗.");
                failureSakasho(sakashoError);
            }));
        }

        /// <summary>
        /// 誕生日の登録.
        /// </summary>
        /// <param name="birthYear">Birth year.</param>
        /// <param name="birthMonth">Birth month.</param>
        /// <param name="success">Success.</param>
        /// <param name="failure">Failure.</param>
        public static void SetBirthdayToSakasho(int birthYear, int birthMonth, Action success, Action<SakashoError> failure)
        {
            SakashoBirthday.SetBirthday(
                birthYear
                , birthMonth
                , new SakashoSystemCallback.OnSuccess((data) =>
            {
                success();
            }), new SakashoSystemCallback.OnError((sakashoError) =>
            {
                Debug.LogWarning("誕生日登録に失敗.");
                failure(sakashoError);
            }));
        }

        /// <summary>
        /// 年齢制限の取得.
        /// </summary>
        /// <param name="success">Success.</param>
        /// <param name="failure">Failure.</param>
        public static void GetSakashoAgeZone(Action<PurchaseAgeZone> success, Action<SakashoError> failure)
        {
            SakashoBirthday.GetAgeZone(new SakashoSystemCallback.OnSuccess((data) =>
            {
                var model = new ImmutableSakashoGetAgeZoneModel(data);
                success(model.AgeZone);
            }), new SakashoSystemCallback.OnError((sakashoError) =>
            {
                Debug.LogWarning("生年月日の範囲取得に失敗. " + sakashoError.ErrorCode);
                // A missing birthday is not treated as an error. It becomes a success with
                // PurchaseAgeZone.NOT_REGISTERED, and only other error codes reach failure.
                if (sakashoError.ErrorCode == "BIRTHDAY_NOT_REGISTERED")
                {
                    success(PurchaseAgeZone.NOT_REGISTERED);
                }
                else
                {
                    failure(sakashoError);
                }
            }));
        }

        /// <summary>
        /// ストア連携のトランザクションの状態を確認.
        /// </summary>
        /// <param name="callback">Callback.</param>
        public static void CheckPurchassingStatus(Action<bool> callback)
        {
            // A busy flag is reported as false, the same result as "no aborted transaction", so
            // callers cannot tell the two apart.
            if (mIsRunning) {
                Debug.LogWarning("IAPまたはIABの購入処理とエラーリカバリ処理と購入トランザクションの状態の確認処理は一度に一つしか実行することができません。");
                callback(false);
                return;
            }
            mIsRunning = true;

            SakashoPayment.GetPurchasingStatus(new SakashoSystemCallback.OnSuccess((data) =>
            {
                // Cleared before parsing so that a parse exception cannot leave the flag set.
                mIsRunning = false;
                try {
                    var json = SimpleJSON.JSONNode.Parse(data);
                    // Gives true only when the response has aborted_transaction_exists set to
                    // true. A missing key gives the default false, and any exception while parsing
                    // also gives false.
                    bool isValid = AppModel.ParseJSONValue<bool>(json, "aborted_transaction_exists", false);
                    callback(isValid);
                }
                catch (Exception e) {
                    Debug.LogError(e);
                    callback(false);
                }
            }), new SakashoSystemCallback.OnError((sakashoError) =>
            {
                mIsRunning = false;
                callback(false);
            }));
        }

        /// <summary>
        /// リカバリ処理を実行する.
        /// </summary>
        public static void Recovery(Action<bool> success, Action<SakashoError> sakashoFailure, Action<APIError> syncFailure)
        {
            // When busy, this reports success(false), the same answer as a recovery that found
            // nothing to sync.
            if (mIsRunning) {
                Debug.LogError("現在、購入リカバリチェックはできません。購入に関するなんらかの処理が走っているため、時間をおいて再度実行してください。");
                success(false);
                return;
            }
            mIsRunning = true;
            SakashoPayment.Recover(
                new SakashoSystemCallback.OnSuccess((response) =>
            {
                var model = new ImmutableSakashoRecoveryModel(response);
                // A LastBalance means a pending purchase was recovered and must still be synced.
                // SyncPurchase gets a null product, so the price sent is 0.
                if (model.LastBalance != null) {
                    SyncPurchase(null, model.LastBalance, (syncData) =>
                    {
                        mIsRunning = false;
                        success(true);
                    }, (apiError) =>
                    {
                        mIsRunning = false;
                        syncFailure(apiError);
                    });
                } else {
                    // - エラーが入っていればログ出力.
                    // - 何らかのエラーにより実行リカバリ処理に失敗していますので、
                    //  もう一度 Recover 実行必要. >> 次回に延期.
                    mIsRunning = false;
                    // Whether or not errors are present, the caller gets success(false) and the
                    // recovery waits for a later run.
                    if (model.Errors.Count > 0) {
                        Debug.LogError("何らかのエラーにより実行リカバリ処理に失敗していますので、\n" +
                                      "もう一度 Recover 実行必要. >> 次回に延期.\\n");
                    }
                    success(false);
                }
            }), new SakashoSystemCallback.OnError((sakashoError) =>
            {
                mIsRunning = false;
                sakashoFailure(sakashoError);
            }));
        }

        /// <summary>
        /// 購入同期に必要なデータが完成しているかどうか調べる.
        /// </summary>
        public static bool CheckUncompletePurchaseSync()
        {
            var json = UserPrefs.UncompletePurchaseSyncJSON;
            // Reads the saved parameters without sending anything; SyncUncompletePurchase uses the
            // same check to decide whether to resend or discard them.
            return PurchaseSyncAPI.ValidateRequestParams(json);
        }

        /// <summary>
        /// 購入同期に必要なデータが永続化されていれば、購入同期をしなおす.
        /// </summary>
        /// <param name="success">Success.</param>
        /// <param name="failure">Failure.</param>
        public static void SyncUncompletePurchase(Action<ImmutablePurchaseSyncModel> success, Action<APIError> failure)
        {
            var json = UserPrefs.UncompletePurchaseSyncJSON;
            // 購入の同期が行われていないデータがなければ何もしない.
            if (json == null) {
                // Having nothing pending counts as success with a null model, so callers must
                // handle null.
                success(null);
                return;
            }
            // 同期リクエストに必要なデータが含まれていなければ、購入同期のための永続化データを削除して完了.
            // ただし、この場合は消えかかった購入データを復帰させることのできない状態
            if (!PurchaseSyncAPI.ValidateRequestParams(json)) {
                UserPrefs.DeleteUncompletePurchaseSyncJSON();
                success(null);
                return;
            }

            SyncPurchase(json, (syncData) =>
            {
                success(syncData);
            }, (apiError) =>
            {
                failure(apiError);
            });
        }

        /// <summary>
        /// 購入の同期 - 当関数を直接担当しない場合、永続化データ保存が必要.
        /// </summary>
        /// <param name="product">Product.</param>
        /// <param name="balance">Balance.</param>
        /// <param name="success">Success.</param>
        /// <param name="failure">Failure.</param>
        private static void SyncPurchase(ImmutablePurchaseProductModel product, ImmutableSakashoBalanceModel balance, Action<ImmutablePurchaseSyncModel> success, Action<APIError> failure)
        {
            // A null balance means there is nothing to report, so success gets null and nothing is
            // saved or sent.
            if (balance == null) {
                success(null);
                return;
            }
            var requestParams = PurchaseSyncAPI.CreateRequestParams(
                balance.ProductId,
                balance.Name,
                product != null ? product.Price : 0, // 通常課金ではproductにデータ入っているが、リカバリチェック実行時にはpriceは含まれていない.
                balance.Paid);

            SyncPurchase(requestParams, success, failure);
        }

        /// <summary>
        /// 購入の同期を行う.
        /// </summary>
        /// <param name="requestParams">Request params.</param>
        /// <param name="success">Success.</param>
        /// <param name="failure">Failure.</param>
        private static void SyncPurchase(SimpleJSON.JSONNode requestParams, Action<ImmutablePurchaseSyncModel> success, Action<APIError> failure)
        {
            // Saved before the request so that the same parameters can be resent by
            // SyncUncompletePurchase if the app stops or the request fails; moving this after Send
            // would leave no record if the app stops mid-request.
            UserPrefs.UncompletePurchaseSyncJSON = requestParams;

            var api = new PurchaseSyncAPI(UserManager.Instance.Session);
            api.RegisterCallback((sender, syncData) =>
	        {
                // The saved data is deleted only after the server accepts the sync, and the result
                // is applied to UserManager before the caller hears of it.
                UserPrefs.DeleteUncompletePurchaseSyncJSON();

                UserManager.Instance.SyncPurchaseResult(syncData);
                success(syncData);
            }, (sender, apiError) =>
            {
                // 購入の状態がこちらと差が出てくる場合は永続化しているデータを削除する
                if (APIStatusHelper.IsImpossiblePurchaseSync(apiError.Status)) {
                    // When the status shows this sync can never succeed, the saved data is dropped
                    // so it is not resent again. User data is refetched before failure is
                    // reported, so the caller then sees the server's current state.
                    Debug.LogError("購入同期が行えないエラーが返ったため、永続化したデータを削除");
                    UserPrefs.DeleteUncompletePurchaseSyncJSON();
                    //認証結果を使って、情報を再取得する（最後の購入日時等）.
                    RetrieveUserData(() => {
                        failure(apiError);
                    });
                }
                else {
                    Debug.LogError("購入データの同期 - 失敗.\n");
                    // Any other error keeps the saved parameters, so SyncUncompletePurchase can
                    // retry them later.
                    failure(apiError);
                }
            });
            api.Send(requestParams);
        }

        /// <summary>
        /// ユーザーデータの再取得.
        /// </summary>
        /// <param name="callback">Callback.</param>
        static void RetrieveUserData(Action callback)
        {
            //認証結果を使って、情報を再取得する（最後の購入日時等）.
            UserManager.Instance.RetrieveUserData((apiError) => {
                // Runs whatever the refetch result is; the error is ignored and the caller always
                // continues.
                callback();
            },false);
        }

        /// <summary>
        /// 購入商品一覧の取得 - 子リストの受け取り.
        /// </summary>
        /// <param name="label">Label.</param>
        /// <param name="ary">Array.</param>
        static void GetPurchaseList(int label, SimpleJSON.JSONArray ary, int page = 1, Action<SimpleJSON.JSONArray> success = null, Action<SakashoError> failure = null)
        {
            var criteria = new SakashoProductCriteria(2);
            criteria.Label = label;
            criteria.ProductType = 0;
            // Requests 20 products per page. Each success appends that page's products to the
            // shared ary and, while next_page is non-zero, recurses with that page number and the
            // same array. For example, if page 1 returns 20 items with next_page 2 and page 2
            // returns 5 items with next_page 0, success gets 25 items.
            SakashoPayment.GetProducts(criteria, page, 20,
                new SakashoSystemCallback.OnSuccess((data) =>
            {
                var json = SimpleJSON.JSON.Parse(data);

                for (int i = 0; i < json["products"].AsArray.Count; ++i) {
                    ary.Add(json["products"].AsArray[i]);
                }

                if (json["next_page"].AsInt != 0) {
                    GetPurchaseList(label, ary, json["next_page"].AsInt, success, failure);
                }
                else {
                    if (success != null) {
                        success(ary);
                    }
                }
            }), new SakashoSystemCallback.OnError((sakashoError) =>
            {
                Debug.LogError("取得失敗.\n");
                // An error on any page discards the items gathered so far. Both callbacks may be
                // null, in which case the result is dropped.
                if (failure != null) {
                    failure(sakashoError);
                }
            }));
        }

        /// <summary>
        /// 商品販売の一覧取得.
        /// </summary>
        /// <param name="success">Success.</param>
        static void RetrieveSaleList(Action<ImmutablePurchaseSaleListModel> success, Action<APIError> failure)
        {
            // Sends with the current UserManager session and passes the list or the error straight
            // through.
            var api = new PurchaseSaleAPI(UserManager.Instance.Session);
            api.RegisterCallback((sender, list) =>
            {
                success(list);
            }, (sender, error) => {
                failure(error);
            });
            api.Send();
        }
    }

} // namespace BraleZo.ReversiD.Main.Helpers.
