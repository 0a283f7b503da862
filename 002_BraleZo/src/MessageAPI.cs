/*
 * Fetches the message list from "/member/message" and parses it into an ImmutableMessageListModel
 * for the success callback; MessageHistListAPI builds the same model type from
 * "/member/messagehistlist".
 */
using System;
using UnityEngine;
using SimpleJSON;

using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Common;

//メッセージ一覧取得
public class MessageAPI : AppAPI
{
    private Action<AppAPI, ImmutableMessageListModel> mSucceedCallback;

    public MessageAPI(ImmutableSessionModel session) : base(session)
    {
        mPath = "/member/message";
    }

    public void RegisterCallback(Action<AppAPI, ImmutableMessageListModel> succeedCallback, Action<AppAPI, APIError> failureCallback)
    {
        mSucceedCallback = succeedCallback;
        mFailureCallback = failureCallback;
    }

    protected override void OnSucceed(JSONNode node)
    {
        if (mSucceedCallback != null)
        {
            // Parsing happens only when a callback is registered, and a new model is built on each
            // success.
            ImmutableMessageListModel model = new ImmutableMessageListModel(node);
            mSucceedCallback(this, model);
        }
    }

    protected override void OnFailure(APIError error)
    {
        
    }
}
