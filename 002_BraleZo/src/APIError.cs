/*
 * Builds one error record from one of four sources: a server JSON reply, a status with an optional
 * message, a network WebException, or a SakashoError. Each constructor sets Status and a display
 * Message, mostly resolved through APIStatusHelper tables, and IsError is true for any status
 * other than SUCCESS. For JSON replies, Parse reads the status key, converts it to an APIStatus
 * and picks the message, with special cases for maintenance and banned accounts.
 */
using SimpleJSON;
using System.Net;

public class APIError
{
    // for API's error  
    public APIError(JSONNode node, AppAPI api)
    {

        API = api;
        Parse(node);
    }

    // for WebexError
    // statusと、Networkから与えられたメッセージをそのまま返す
    public APIError(APIStatus status, string message, AppAPI api)
    {
        Status = status; 
        // A null message falls back to the table text for the given status.
        if ( message == null )
        {
            // APIエラーテーブルのメッセージを用いて表示
            Message = APIStatusHelper.GetAPIErrorMessage( Status );
        }
        else
        {
            Message = message;
        }

        API = api;
    }

    // for NetworkError
    public APIError(WebException ex, AppAPI api)
    {
        Status = APIStatus.WEB_EXCEPTION;
        WebException = ex;
        Message = APIStatusHelper.GetWebExceptionMessage(ex);
        API = api;
    }

    // for SakashoError
    public APIError(SakashoError sakashoError)
    {
        // No AppAPI is recorded on this path, so API stays null and ToString prints "null" for it.
        Status = APIStatus.SAKASHO_ERROR;
        Message = APIStatusHelper.GetSakashoErrorMessage(sakashoError);
    }

    
    public ulong UserId { get; protected set; }
    public APIStatus Status { get; private set; }
    public string Message { get; private set; }
    public AppAPI API { get; private set; }
    public WebException WebException { get; private set; }
    public JSONNode RecievedNode { get; private set; }

    public bool IsError
    {
        get
        {
            return !APIStatusHelper.IsSuccess(Status);
        }
    } 

    public override string ToString()
    {
        return string.Format("[ APIError ]\nStatus = {0},\nMessage = {1}, \n\n{2},\n\nWebException = {3}\n",
            Status,
            Message,
            API != null ? API.ToString() : "null",
            WebException != null ? WebException.ToString() : "null");
    }

    private void Parse(SimpleJSON.JSONNode node)
    {
        RecievedNode = node;
        // A null node, or a status entry that compares equal to null, becomes STATUS_EMPTY instead
        // of throwing.
        if (RecievedNode == null || RecievedNode["status"] == null)
        {
            Status = APIStatus.STATUS_EMPTY;
            Message = APIStatusHelper.GetAPIErrorMessage(Status);
        }
        else
        {
            string statusKey = RecievedNode["status"];
            // Only the string "0" counts as success; every other key goes through ConvertStatus.
            if (statusKey == "0")
            {
                Status = APIStatus.SUCCESS;
            }
            else
            {
                try
                {
                    if (RecievedNode["user_id"] != null)
                    {
                        // ulong.Parse throws on a non-numeric user_id, which lands in the catch
                        // below and turns the error into UNREGISTER_ERROR even when the status key
                        // itself was valid.
                        UserId = ulong.Parse(RecievedNode["user_id"]);
                    }
                    Status = APIStatusHelper.ConvertStatus(statusKey);

                    // メンテナンスのメッセージはダウンロードした文字列をエラーメッセージに採用する
                    if (APIStatusHelper.IsMaintanance(Status))
                    {
                        // Maintenance shows the server-supplied message text instead of the local
                        // table text.
                        Message = RecievedNode["message"];
                    }
                    else
                    {
                        Message = APIStatusHelper.GetAPIErrorMessage(Status);
                    }
                }
                catch (System.Exception)
                {
                    UnityEngine.Debug.LogError("API status : " + statusKey);
                    // The raw key is appended in brackets, so key "k" gives the UNREGISTER_ERROR
                    // text, a new line, then "[k]".
                    Status = APIStatus.UNREGISTER_ERROR;
                    Message = APIStatusHelper.GetAPIErrorMessage(Status) + "\n[" + statusKey + "]";
                }

                // Banされたユーザーには、メッセージにユーザIDを挿入
                if (APIStatusHelper.IsAccountBan(Status))
                {
                    // The XXXX placeholder is replaced by UserId, which stays 0 when the reply had
                    // no user_id.
                    Message = Message.Replace("XXXX", UserId.ToString());
                }
            }
        }
    }
}
