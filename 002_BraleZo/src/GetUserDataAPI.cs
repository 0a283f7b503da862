/*
 * Requests "/member/getuserdata" and delivers the result in one of two forms, or both when both
 * callbacks are registered: a MutableUserModel built from the response, or the raw response node.
 * The constructor's ignoreAppEvent argument is copied into the base flag mIgnoreAppAPIEvent.
 */
using System;
using UnityEngine;
using SimpleJSON;

using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Common;

//ユーザー情報取得API
public class GetUserDataAPI : AppAPI
{
    private Action<AppAPI, MutableUserModel> mSucceedCallback;          // コールバック
    private Action<AppAPI, JSONNode> mSucceedCallback2;

	public GetUserDataAPI( ImmutableSessionModel session, bool ignoreAppEvent = false) : base(session)
    {
        mPath = "/member/getuserdata";
    	mIgnoreAppAPIEvent = ignoreAppEvent;
    }

    public void RegisterCallback(Action<AppAPI, MutableUserModel> succeedCallback, Action<AppAPI, APIError> failureCallback)
    {
        mSucceedCallback = succeedCallback;
        mFailureCallback = failureCallback;
    }

    /// <summary>
    /// Both registration methods write the same mFailureCallback, so whichever one is called last
    /// decides the failure handler.
    /// </summary>
    public void RegisterCallback2(Action<AppAPI, JSONNode> succeedCallback, Action<AppAPI, APIError> failureCallback)
    {
        mSucceedCallback2 = succeedCallback;
        mFailureCallback = failureCallback;
    }

    protected override void OnSucceed(JSONNode node)
    {
        // The model is built only when the typed callback is set, and that callback runs before
        // the raw-node callback.
        if (mSucceedCallback != null)
        {
            MutableUserModel userModel = new MutableUserModel(node);
            mSucceedCallback(this, userModel);
        }

        if (mSucceedCallback2 != null)
        {
            mSucceedCallback2(this, node);
        }
    }

    protected override void OnFailure(APIError error)
    {
        
    }
}
