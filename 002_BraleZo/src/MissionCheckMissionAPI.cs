/*
 * Sends a mission type to "/mission/checkmission" and passes the raw response node to the success
 * callback.
 */
using System;
using UnityEngine;
using SimpleJSON;

using BraleZo.ReversiD.Models;

//ミッション確認
public class MissionCheckMissionAPI : AppAPI
{
    private Action<AppAPI, JSONNode> mSucceedCallback;

    public MissionCheckMissionAPI(ImmutableSessionModel session) : base(session)
    {
        mPath = "/mission/checkmission";
    }

    public void RegisterCallback(Action<AppAPI, JSONNode> succeedCallback, Action<AppAPI, APIError> failureCallback)
    {
        mSucceedCallback = succeedCallback;
        mFailureCallback = failureCallback;
    }

    public void Send(MissionType type)
    {
        // The type is sent as its lower-cased enum member name, the same encoding the other
        // mission requests use for their type field.
        mRequestData["type"] = type.ToString().ToLower();
        Send();
    }

    protected override void OnSucceed(JSONNode node)
    {
        if (mSucceedCallback != null)
        {
            mSucceedCallback(this, node);
        }
    }

    protected override void OnFailure(APIError error)
    {
        
    }
}
