/*
 * Requests class information from "/member/getclassinfo". On success, the JSON response is wrapped
 * in an ImmutableClassMatchModel and handed to the registered callback along with this request
 * object.
 */
using System;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using SimpleJSON;
using UnityEngine;
using UnityEngine.Networking;

public class GetClassInfoAPI : AppAPI
{
    private Action<AppAPI, ImmutableClassMatchModel> mSucceedCallback;
    public GetClassInfoAPI( ImmutableSessionModel session ) : base ( session )
    {
        mPath = "/member/getclassinfo";
    }

    public void RegisterCallback(
        Action<AppAPI, ImmutableClassMatchModel> succeedCallback,
        Action<AppAPI, APIError> failureCallback)
    {
        mSucceedCallback = succeedCallback;
        mFailureCallback = failureCallback;
    }

    protected override void OnSucceed(JSONNode node)
    {
        // No model is built when no success callback is registered.
        if (mSucceedCallback != null)
        {
            var immutableClassMatchModel = new ImmutableClassMatchModel(node);
            mSucceedCallback(this, immutableClassMatchModel);
        }
    }

    protected override void OnFailure(APIError error)
    {
    }
}
