/*
 * Maps error code strings to user-facing messages and falls back to one generic system-error
 * message for any code not in the table. The static constructor fills the dictionary through
 * Register before any GetMessage call can read it. The SakashoError overload looks up the code,
 * then appends the code and response code so the shown text also identifies the error.
 */
using System.Linq;

/**
 * Sakasho のエラーをハンドリングします。
 */
public static class SakashoErrorTable {

    /** システムエラー */
    private const string SYSTEM_ERROR_MESSAGE = "エラーが発生しました。\nしばらくしてからもう一度お試しください。";

    /** テーブル */
    private static readonly System.Collections.Generic.Dictionary<string, string> mTable;

    static SakashoErrorTable() {
        mTable = new System.Collections.Generic.Dictionary<string, string>();
        Register();
    }

    public static string GetMessage(SakashoError error) {

        var ret = GetMessage(error.ErrorCode);

        // Example: a NETWORK_ERROR error with ResponseCode 0 yields the table message, a blank
        // line, "NETWORK_ERROR", a newline and "[0]".
        ret += "\n\n" + error.ErrorCode + "\n" + "[" + error.ResponseCode + "]";

        return ret;
    }

    /**
     * メッセージを取得します。
     */
    public static string GetMessage(string errorCode) {
        // A null errorCode makes ContainsKey throw ArgumentNullException. Any other unknown code
        // gets SYSTEM_ERROR_MESSAGE.
        if (mTable.ContainsKey(errorCode)) {
            return mTable[errorCode];
        }
        return SYSTEM_ERROR_MESSAGE;
    }

    private static void Register() {

        // Codes mapped to SYSTEM_ERROR_MESSAGE give the same text as unlisted codes. Assigning a
        // key twice keeps the last value, since the indexer replaces rather than throws.
        mTable["REQUEST_TRANSACTION_NOT_ALLOWED"] = SYSTEM_ERROR_MESSAGE;
        mTable["SESSION_NOT_FOUND"] =               SYSTEM_ERROR_MESSAGE;

        mTable["CANNOT_MAKE_PAYMENTS"] = "購入に失敗しました。設定を確認してからもう一度お試しください。";
        mTable["PLAYER_AGE_UNKNOWN"] = "年齢が不明です。";

        mTable["CURRENCY_ID_NOT_FOUND"] = SYSTEM_ERROR_MESSAGE;
        mTable["IAB_APP_PUBLIC_KEY_NOT_FOUND"] = SYSTEM_ERROR_MESSAGE;
        mTable["PLATFORM_PRODUCT_ID_NOT_REGISTERED"] = "購入できません。";
        mTable["PRODUCT_NOT_FOUND"] = "現在、購入いただくことはできません。";
        mTable["TRANSACTION_NOT_FOUND"] = SYSTEM_ERROR_MESSAGE;

        mTable["EXCEEDED_PRODUCT_QUANTITY_LIMIT"] = "これ以上購入できません。";
        mTable["INSUFFICIENT_CURRENCY_QUANTITY"] = "購入できません。";
        mTable["INSUFFICIENT_LOTS"] = SYSTEM_ERROR_MESSAGE;
        mTable["LOT_REST_COUNT_NOT_ENOUGH"] = SYSTEM_ERROR_MESSAGE;
        mTable["MONTHLY_TOTAL_AMOUNT_OVER"] = "月内の年齢課金制限を超えて購入しようとしました。";
        mTable["PRODUCT_REST_QUANTITY_NOT_ENOUGH"] = "これ以上購入できません。";
        mTable["PRODUCT_TRANSACTION_EXISTS"] = "購入に失敗しました。";
        mTable["TRANSACTION_INVALID"] = SYSTEM_ERROR_MESSAGE;

        mTable["INTERNAL_SERVER_ERROR"] = SYSTEM_ERROR_MESSAGE;
        mTable["STORE_SERVER_ERROR"] = "購入の手続きに失敗しました。";

        mTable["INTERNAL_CLIENT_ERROR"] = "通信エラーが発生しました。\nインターネット接続を確認してください。特に問題のない場合、時間をおいてお試しください。";
        mTable["ILLEGAL_ARGUMENT"] = SYSTEM_ERROR_MESSAGE;
        mTable["NETWORK_ERROR"] = "通信エラーが発生しました。\nインターネット接続を確認してください。特に問題のない場合、時間をおいてお試しください。";
        mTable["UNSUPPORTED_API_CALLED"] = SYSTEM_ERROR_MESSAGE;

        mTable["ANOTHER_PROCESS_IN_PROGRESS"] = "エラーが発生しました。アプリを再起動してください。";
        mTable["PURCHASING_FAILED"] =          "購入に失敗しました。";
        mTable["PURCHASING_CANCELLED"] =       "購入がキャンセルされました。";
        mTable["PURCHASING_DEFERRED"] =        "購入できませんでした。";
    }

    private static void Test() {
        mTable.Keys.ToList().ForEach(key => { UnityEngine.Debug.LogError(key + ": " + GetMessage(key)); });
    }
}
