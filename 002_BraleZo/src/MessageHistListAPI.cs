/*
 * Fetches the history list from "/member/messagehistlist" and parses it into the same
 * ImmutableMessageListModel that MessageAPI produces, so one handler can serve both.
 */
using System;
using UnityEngine;
using SimpleJSON;

using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Common;

//運営告知履歴一覧
public class MessageHistListAPI : AppAPI
{
    private Action<AppAPI, ImmutableMessageListModel> mSucceedCallback;

    public MessageHistListAPI(ImmutableSessionModel session) : base(session)
    {
        mPath = "/member/messagehistlist";
    }

    public void RegisterCallback(Action<AppAPI, ImmutableMessageListModel> succeedCallback, Action<AppAPI, APIError> failureCallback)
    {
        mSucceedCallback = succeedCallback;
        mFailureCallback = failureCallback;
    }

    /// <summary>
    /// This class adds no request parameters of its own, and the model is built only when a
    /// callback is registered.
    /// </summary>
    protected override void OnSucceed(JSONNode node)
    {
        if (mSucceedCallback != null)
        {
            ImmutableMessageListModel model = new ImmutableMessageListModel(node);
            mSucceedCallback(this, model);
        }
    }

    protected override void OnFailure(APIError error)
    {
        
    }
}
