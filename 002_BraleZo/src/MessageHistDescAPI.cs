/*
 * Fetches one message's details from "/member/messagehistdesc" by id and type, and passes an
 * ImmutableMessageModel built from the response to the success callback.
 */
using System;
using UnityEngine;
using SimpleJSON;

using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Common;

//メッセージ履歴詳細取得
public class MessageHistDescAPI : AppAPI
{
    private Action<AppAPI, ImmutableMessageModel> mSucceedCallback;

    public MessageHistDescAPI(ImmutableSessionModel session) : base(session)
    {
        mPath = "/member/messagehistdesc";
    }

    public void RegisterCallback(Action<AppAPI, ImmutableMessageModel> succeedCallback, Action<AppAPI, APIError> failureCallback)
    {
        mSucceedCallback = succeedCallback;
        mFailureCallback = failureCallback;
    }

    public void Send(string messageId, AppMessageType type)
    {
        mRequestData["message_id"] = messageId;
        // The type is sent as its enum member name in lower case, so a member named Notice would
        // go out as "notice"; renaming an AppMessageType member changes the request.
        mRequestData["type"] = type.ToString().ToLower();
        Send();
    }

    protected override void OnSucceed(JSONNode node)
    {
        if (mSucceedCallback != null)
        {
            ImmutableMessageModel model = new ImmutableMessageModel(node);
            mSucceedCallback(this, model);
        }
    }

    protected override void OnFailure(APIError error)
    {
        
    }
}
