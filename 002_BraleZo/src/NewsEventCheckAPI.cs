/*
 * Calls "/newsevent/check" and signals success through a callback with no payload, matching
 * NewsCheckAPI except for the path.
 */
using System;
using UnityEngine;
using SimpleJSON;

using BraleZo.ReversiD.Models;

//お知らせ確認
public class NewsEventCheckAPI : AppAPI
{
    private Action<AppAPI> mSucceedCallback;

    public NewsEventCheckAPI(ImmutableSessionModel session) : base(session)
    {
        mPath = "/newsevent/check";
    }

    public void RegisterCallback(Action<AppAPI> succeedCallback, Action<AppAPI, APIError> failureCallback)
    {
        mSucceedCallback = succeedCallback;
        mFailureCallback = failureCallback;
    }

    /// <summary>
    /// The response node is not read, so any data the server returns is dropped.
    /// </summary>
    protected override void OnSucceed(JSONNode node)
    {
        if (mSucceedCallback != null)
        {
            mSucceedCallback(this);
        }
    }

    protected override void OnFailure(APIError error)
    {
        
    }
}
