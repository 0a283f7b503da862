/*
 * Static helpers that classify APIStatus values and map statuses or library errors to display
 * messages. ConvertStatus turns a server status key into the enum by member name, and the
 * Get*Message methods delegate to APIStatusInfoTable, SakashoErrorTable and WebExceptionMessage.
 * The Is* predicates each test one status or a small group, letting callers branch on error kinds
 * such as session expiry, bans, purchase receipts, SNS links, gacha and deck errors.
 */
using System;
using System.Net;
using UnityEngine;

public class APIStatusHelper
{
    public static APIStatus ConvertStatus(string status)
    {
        // Example: key "errors.session.expired" becomes "ERRORS_SESSION_EXPIRED", which must then
        // match an enum member name exactly.
        string statusName = status.Replace(".", "_").ToUpper();
        APIStatus apiStatus = APIStatus.UNREGISTER_ERROR;
        try
        {
            // An unknown name throws inside Enum.Parse, is logged and leaves UNREGISTER_ERROR; a
            // null key throws earlier at Replace, outside this try.
            apiStatus = (APIStatus)Enum.Parse(typeof(APIStatus), statusName);
        }
        catch (System.Exception e)
        {
            Debug.LogError(e);
        }
        
        return apiStatus;
    }

    public static string GetAPIErrorMessage(APIStatus status)
    {
        return APIStatusInfoTable.GetMessage(status);
    }

    public static string GetSakashoErrorMessage(SakashoError error)
    {
        return SakashoErrorTable.GetMessage(error);
    }

    public static string GetWebExceptionMessage(WebException exception)
    {
        return WebExceptionMessage.Get(exception);
    }

    public static bool IsSuccess(APIStatus status)
    {
        return status == APIStatus.SUCCESS;
    }

    /// <summary>
    /// システムエラー判定
    /// ビジネスロジック以外のエラー
    /// </summary>
    public static bool IsSystemError(APIStatus status)
    {
        return APIStatusInfoTable.IsSystemError(status);
    }

    public static bool IsAccountBan(APIStatus status)
    {
        // A ban arrives as an invalid-user reply to session generation; APIError uses this check
        // to put the user id into the message.
        return status == APIStatus.ERRORS_GENERATESESSION_INVALIDUSER;
    }

    public static bool IsSakashoTokenExpired(APIStatus status)
    {
        return status == APIStatus.ERRORS_SAKASHOPLAYERTOKEN_EXPIRED;
    }

    public static bool IsSessionExpire(APIStatus status)
    {
        return status == APIStatus.ERRORS_SESSION_EXPIRED;
    }

    public static bool IsSessionInvalid(APIStatus status)
    {
        return status == APIStatus.ERRORS_SESSION_INVALID;
    }

    public static bool IsOtherSession(APIStatus status)
    {
        return status == APIStatus.ERRORS_GENERATESESSION_EXISTSOTHERSESSION;
    }

    public static bool IsMismatchPlayerId(APIStatus status)
    {
        // Two statuses count as a mismatch, so this is also true in every case where
        // IsSakashoTokenOtherId is true.
        return status == APIStatus.MISMATCH_PLAYERID ||
               status == APIStatus.ERRORS_UPDATESAKASHOTOKEN_OTHERID;
    }

    public static bool IsSakashoTokenOtherId(APIStatus status)
    {
        return (status == APIStatus.ERRORS_UPDATESAKASHOTOKEN_OTHERID);
    }

    public static bool IsMaintanance(APIStatus status)
    {
        return (status == APIStatus.ERRORS_MAINTENANCE);
    }

    public static bool IsPurchaseReceiptAlready(APIStatus status)
    {
        return status == APIStatus.ERRORS_PURCHASE_RECEIPTALREADYUSED;
    }

    /// <summary>
    /// 購入お金の流れでエラーになってもレシートを破棄してよいエラーかどうかの判断
    /// </summary>
    public static bool IsPurchaseReceiptInvalid(APIStatus status)
    {
        // Receipt-already-used appears here as well as in IsPurchaseReceiptAlready.
        return status == APIStatus.ERRORS_PURCHASE_NOSUCHPRODUCTID ||
               status == APIStatus.ERRORS_PURCHASE_RECEIPTALREADYUSED ||
               status == APIStatus.ERRORS_PURCHASE_RECEIPTCHECKFAILURE ||
               status == APIStatus.ERRORS_PURCHASE_ALREADYCANCELLED;
    }

    public static bool IsSNSAlreadyLinked(SNSType snsType, APIStatus status)
    {
        switch (snsType)
        {
            case SNSType.FACEBOOK:
                return (status == APIStatus.ERRORS_MEMBER_FACEBOOKALREADYLINKED);

            case SNSType.TWITTER:
                return (status == APIStatus.ERRORS_MEMBER_TWITTERALREADYLINKED);

            case SNSType.LINE:
                return (status == APIStatus.ERRORS_MEMBER_LINEALREADYLINKED);

            // An unrecognised SNSType is logged and answers true.
            default:
                UnityEngine.Debug.LogError("Invalid SNSTYpe: " + snsType);
                return true;
        }
    }

    /// <summary>
    /// 指定したSNSのAccessCodeの再取得が必要か
    /// </summary>
    public static bool IsRequireSNSLogin(SNSType snsType, APIStatus status)
    {
        switch (snsType)
        {
            case SNSType.FACEBOOK:
                return (status == APIStatus.ERRORS_MEMBER_FACEBOOKLINK);

            case SNSType.TWITTER:
                return (status == APIStatus.ERRORS_MEMBER_TWITTERLINK);

            case SNSType.LINE:
                return (status == APIStatus.ERRORS_MEMBER_LINELINK);

            // An unrecognised SNSType is logged and answers true, as in IsSNSAlreadyLinked.
            default:
                UnityEngine.Debug.LogError("Invalid SNSTYpe: " + snsType);
                return true;
        }
    }

    public static bool IsPurchaseCanceled(SakashoError error)
    {
        // The error code string must match exactly; any other code returns false.
        return (error.ErrorCode == "PURCHASING_CANCELLED");
    }

    /// <summary>
    /// ガチャの期間切れエラーかどうか
    /// </summary>
    public static bool IsExpiredGacha(APIStatus status)
    {
        return (status == APIStatus.ERRORS_GACHA_EXPIRED);
    }

    /// <summary>
    /// 購入アイテム取得が受け付けられないかどうか
    /// </summary>
    public static bool IsImpossiblePurchaseSync(APIStatus status)
    {
        return (status == APIStatus.ERRORS_PURCHASE_ALREADYSYNC)
            || (status == APIStatus.ERRORS_PURCHASE_REACHLIMITSALETIMES);
    }

    /// <summary>
    /// The server refused the serial code itself: any error that is not a system error.
    /// </summary>
    public static bool IsInvalidSerialCode(APIStatus status)
    {
        // Success is excluded first, so SUCCESS is never reported as invalid.
        return !IsSuccess(status) && !IsSystemError(status);
    }

    /// <summary>
    /// The server refused the invitation code itself: any error that is not a system error.
    /// </summary>
    public static bool IsInvalidInvitedCode(APIStatus status)
    {
        return !IsSuccess(status) && !IsSystemError(status);
    }

    /// <summary>
    /// デッキ編成がキャンセルされるかどうか
    /// </summary>
    public static bool IsSetDeckCancelableError(APIStatus status)
    {
        // Only an out-of-schedule cup and an invalid deck name qualify; every other status returns
        // false.
        return (status == APIStatus.ERRORS_DECK_CUPOUTOFSCHEDULE)
            || (status == APIStatus.ERRORS_DECK_INVALIDNAME);
    }
}
