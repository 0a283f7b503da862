/*
 * Sends a new user name to "/member/changename" after removing newlines, and passes the cleaned
 * name, not the raw argument, to the success callback.
 */
using System;
using UnityEngine;
using SimpleJSON;

using BraleZo.ReversiD.Models;

//ユーザー名更新
public class ChangeNameAPI : AppAPI
{
    private Action<AppAPI, string> mSucceedCallback;
    private string mNewName = "";

    public ChangeNameAPI(ImmutableSessionModel session) : base(session)
    {
        mPath = "/member/changename";
    }

    public void RegisterCallback(Action<AppAPI, string> succeedCallback, Action<AppAPI, APIError> failureCallback)
    {
        mSucceedCallback = succeedCallback;
        mFailureCallback = failureCallback;
    }

    public void Send(string newName)
    {
        // Only the platform's Environment.NewLine sequence is removed: where it is "\n",
        // "Ann\nBee" becomes "AnnBee". A null name throws here, before any request is sent.
        mNewName = newName.Replace(Environment.NewLine, string.Empty);
        mRequestData["user_name"] = mNewName;
        Send();
    }


    protected override void OnSucceed(JSONNode node)
    {
        if (mSucceedCallback != null)
        {
            mSucceedCallback(this, mNewName);
        }
    }

    protected override void OnFailure(APIError error)
    {
        
    }
}
