/*
 * Calls "/news/check" without parameters and signals success through a callback with no payload,
 * ignoring the response body.
 */
using System;
using UnityEngine;
using SimpleJSON;

using BraleZo.ReversiD.Models;

//お知らせ確認
public class NewsCheckAPI : AppAPI
{
    private Action<AppAPI> mSucceedCallback;

    public NewsCheckAPI(ImmutableSessionModel session) : base(session)
    {
        mPath = "/news/check";
    }

    public void RegisterCallback(Action<AppAPI> succeedCallback, Action<AppAPI, APIError> failureCallback)
    {
        mSucceedCallback = succeedCallback;
        mFailureCallback = failureCallback;
    }

    protected override void OnSucceed(JSONNode node)
    {
        if (mSucceedCallback != null)
        {
            // Callers learn only that the call succeeded; NewsEventCheckAPI follows the same
            // pattern on another path.
            mSucceedCallback(this);
        }
    }

    protected override void OnFailure(APIError error)
    {
        
    }
}
