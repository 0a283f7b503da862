/*
 * Asks "/mission/changemission" to swap a mission and returns the replacement as a
 * MutableMissionModel flagged through ChangeNew(true). The mission passed to Send is kept so the
 * replacement inherits its Type and Group, while its other data comes from the response's mission
 * entry.
 */
using System;
using UnityEngine;
using SimpleJSON;

using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Main.Models;

//miniミッション交換
public class MissionChangeMissionAPI : AppAPI
{
    private Action<AppAPI, MutableMissionModel> mSucceedCallback;
    /// <summary>
    /// Set by Send; OnSucceed dereferences it, so Send must run first.
    /// </summary>
    private IMission mTargetMission;

    public MissionChangeMissionAPI(ImmutableSessionModel session) : base(session)
    {
        mPath = "/mission/changemission";
    }

    public void RegisterCallback(Action<AppAPI, MutableMissionModel> succeedCallback, Action<AppAPI, APIError> failureCallback)
    {
        mSucceedCallback = succeedCallback;
        mFailureCallback = failureCallback;
    }

    public void Send(IMission mission)
    {
        mTargetMission = mission;
        mRequestData["type"] = mTargetMission.Type.ToString().ToLower();
        mRequestData["id"] = mTargetMission.Id.ToString();
        Send();
    }

    protected override void OnSucceed(JSONNode node)
    {
        if (mSucceedCallback != null)
        {
            MutableMissionModel mutableMissionModel = new MutableMissionModel(mTargetMission.Type, mTargetMission.Group, node["mission"]);
            mutableMissionModel.ChangeNew(true);
            mSucceedCallback(this, mutableMissionModel);
        }
    }

    protected override void OnFailure(APIError error)
    {
        
    }
}
