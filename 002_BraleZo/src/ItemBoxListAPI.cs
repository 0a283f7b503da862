/*
 * Requests the item box list from "/itembox/list" and passes the raw response node to the success
 * callback without parsing it, so callers read the fields themselves.
 */
using System;
using UnityEngine;
using SimpleJSON;

using BraleZo.ReversiD.Models;

//アイテムボックス一覧
public class ItemBoxListAPI : AppAPI
{
    private Action<AppAPI, JSONNode> mSucceedCallback;

    public ItemBoxListAPI(ImmutableSessionModel session) : base(session)
    {
        mPath = "/itembox/list";
    }

    public void RegisterCallback(Action<AppAPI, JSONNode> succeedCallback, Action<AppAPI, APIError> failureCallback)
    {
        mSucceedCallback = succeedCallback;
        mFailureCallback = failureCallback;
    }

    /// <summary>
    /// Nothing happens with the response when no callback is registered.
    /// </summary>
    protected override void OnSucceed(JSONNode node)
    {
        // 成功
        if (mSucceedCallback != null)
        {
            mSucceedCallback(this, node);
        }
    }

    protected override void OnFailure(APIError error)
    {
        
    }
}
