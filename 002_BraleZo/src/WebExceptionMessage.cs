/*
 * Turns a WebException into user-facing text by choosing a message from its Status and always
 * appending the status name in brackets. Each status gets one of three results: the full
 * network-error message, a shorter message, or the shorter message with an added sentence.
 */
using System.Net;

public static class WebExceptionMessage {

	/// <summary>
	/// Same text as the NETWORK_ERROR and INTERNAL_CLIENT_ERROR entries in SakashoErrorTable, so
	/// both error paths show matching wording.
	/// </summary>
	public const string NETWORK_ERROR_MESSAGE = "通信エラーが発生しました。\nインターネット接続を確認してください。特に問題のない場合、時間をおいてお試しください。";

	public static string Get( WebException exception ) {

        // Starts from the full message. Cases that only break, and any status not listed such as
        // Success, keep it unchanged.
        string ret = NETWORK_ERROR_MESSAGE;

        switch ( exception.Status ) {
        case WebExceptionStatus.NameResolutionFailure:
            break;
        case WebExceptionStatus.ConnectFailure:
            break;

        case WebExceptionStatus.ReceiveFailure:
            ret = "通信エラーが発生しました。";
            break;
        case WebExceptionStatus.SendFailure:
            ret = "通信エラーが発生しました。";
            break;

        case WebExceptionStatus.PipelineFailure:
            break;
        case WebExceptionStatus.RequestCanceled:
            ret = "通信エラーが発生しました。";
            break;
        case WebExceptionStatus.ProtocolError:
            ret = "通信エラーが発生しました。";
            break;
        case WebExceptionStatus.ConnectionClosed:
            ret = "通信エラーが発生しました。";
            break;

        case WebExceptionStatus.TrustFailure:
            ret = "通信エラーが発生しました。";
            break;
        case WebExceptionStatus.SecureChannelFailure:
            ret = "通信エラーが発生しました。";
            break;

        case WebExceptionStatus.ServerProtocolViolation:
            ret = "通信エラーが発生しました。";
            break;
        case WebExceptionStatus.KeepAliveFailure:
            ret = "通信エラーが発生しました。別のネットワーク環境でお試しください。";
            break;

        case WebExceptionStatus.Pending:
            break;

        case WebExceptionStatus.Timeout:
            break;

        case WebExceptionStatus.ProxyNameResolutionFailure:
            break;
        case WebExceptionStatus.UnknownError:
            break;
        case WebExceptionStatus.MessageLengthLimitExceeded:
            ret = "通信エラーが発生しました。";
            break;
        case WebExceptionStatus.CacheEntryNotFound:
            break;
        case WebExceptionStatus.RequestProhibitedByCachePolicy:
            ret = "通信エラーが発生しました。別のネットワーク環境でお試しください。";
            break;
        case WebExceptionStatus.RequestProhibitedByProxy:
            ret = "通信エラーが発生しました。別のネットワーク環境でお試しください。";
            break;
        }

        // Example: a Timeout status keeps the default and returns NETWORK_ERROR_MESSAGE, a blank
        // line and "[Timeout]". A null exception throws NullReferenceException at
        // exception.Status.
        ret += "\n\n" + "[" + exception.Status.ToString() + "]";

		return ret;
	}
}
