/*
 * Claims a mission's reward through "/mission/receivereward" and combines the response with the
 * mission given to Send in an ImmutableReceiveMissionRewardModel.
 */
using System;
using UnityEngine;
using SimpleJSON;

using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Main.Models;

//ミッション報酬受取り
public class MissionReceiveRewardAPI : AppAPI
{
    private Action<AppAPI, ImmutableReceiveMissionRewardModel> mSucceedCallback;
    /// <summary>
    /// Kept from Send because the reward model needs the mission alongside the response; it must be
    /// set before OnSucceed runs.
    /// </summary>
    private IMission mTargetMission;

    public MissionReceiveRewardAPI(ImmutableSessionModel session) : base(session)
    {
        mPath = "/mission/receivereward";
    }

    public void RegisterCallback(Action<AppAPI, ImmutableReceiveMissionRewardModel> succeedCallback, Action<AppAPI, APIError> failureCallback)
    {
        mSucceedCallback = succeedCallback;
        mFailureCallback = failureCallback;
    }

    public void Send(IMission mission)
    {
        mTargetMission = mission;
        // Uses the same type and id encoding as the clear and change requests: the lower-cased
        // enum name, and the Id as a string.
        mRequestData["type"] = mission.Type.ToString().ToLower();
        mRequestData["id"] = mission.Id.ToString();
        Send();
    }

    protected override void OnSucceed(JSONNode node)
    {
        if (mSucceedCallback != null)
        {
            ImmutableReceiveMissionRewardModel receiveMissionReward = new ImmutableReceiveMissionRewardModel(mTargetMission, node);
            mSucceedCallback(this, receiveMissionReward);
        }
    }

    protected override void OnFailure(APIError error)
    {
        
    }
}
