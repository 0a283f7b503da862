/*
 * Posts a check request to the reversich check path with no request fields. On success it calls
 * the callback with only the API object and ignores the response body.
 */
using BraleZo.ReversiD.Models;
using SimpleJSON;
using System;

public class ReversiCHCheckAPI : AppAPI
{
    private Action<AppAPI> mSucceedCallback;

    public ReversiCHCheckAPI(ImmutableSessionModel session) : base(session)
    {
        mPath = "/reversich/check";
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
            mSucceedCallback(this);
        }
    }

    protected override void OnFailure(APIError error)
    {
    }
}
