/*
 * Marks a mission cleared through "/mission/clearmission" and returns it as a MutableMissionModel.
 * The model is built from the response's mission entry, with Type and Group taken from the mission
 * given to Send.
 */
using System;
using UnityEngine;
using SimpleJSON;

using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Main.Models;

//ミッションクリア
public class MissionClearMissionAPI : AppAPI
{
    private Action<AppAPI, MutableMissionModel> mSucceedCallback;
    private IMission mTargetMission;

    public MissionClearMissionAPI(ImmutableSessionModel session) : base(session)
    {
        mPath = "/mission/clearmission";
    }

    public void RegisterCallback(Action<AppAPI, MutableMissionModel> succeedCallback, Action<AppAPI, APIError> failureCallback)
    {
        mSucceedCallback = succeedCallback;
        mFailureCallback = failureCallback;
    }

    public void Send(IMission mission)
    {
        mTargetMission = mission;
        mRequestData["type"] = mission.Type.ToString().ToLower();
        // The Id is sent as a string via ToString, as in the change and reward requests.
        mRequestData["id"] = mission.Id.ToString();
        Send();
    }

    protected override void OnSucceed(JSONNode node)
    {
        if (mSucceedCallback != null)
        {
            // Unlike MissionChangeMissionAPI, the model here is not flagged with ChangeNew.
            MutableMissionModel mutableMissionModel = new MutableMissionModel(mTargetMission.Type, mTargetMission.Group, node["mission"]);
            mSucceedCallback(this, mutableMissionModel);
        }
    }

    protected override void OnFailure(APIError error)
    {
        
    }
}
