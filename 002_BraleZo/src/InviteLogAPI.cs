/*
 * Sends the caller's from string to "/member/invitelog" and calls a callback with no payload on
 * success.
 */
using System;
using UnityEngine;
using SimpleJSON;

using BraleZo.ReversiD.Models;

//招待起動ログ
public class InviteLogAPI : AppAPI
{
    private Action<AppAPI> mSucceedCallback;

    public InviteLogAPI(ImmutableSessionModel session) : base(session)
    {
        // Sets the base flag mIgnoreAppAPIEvent to true for every instance, whereas GetUserDataAPI
        // makes the same flag optional.
        mIgnoreAppAPIEvent = true;
        mPath = "/member/invitelog";
    }

    public void RegisterCallback(Action<AppAPI> succeedCallback, Action<AppAPI, APIError> failureCallback)
    {
        mSucceedCallback = succeedCallback;
        mFailureCallback = failureCallback;
    }

    public void Send(string from)
    {
        mRequestData["from"] = from;
        Send();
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
