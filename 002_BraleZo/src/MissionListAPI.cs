/*
 * Fetches all missions from "/mission/list" and parses the whole response into a
 * MutableMissionTypeListModel for the success callback.
 */
using System;
using UnityEngine;
using SimpleJSON;

using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Main.Models;

//miniミッション一覧
public class MissionListAPI : AppAPI
{
    private Action<AppAPI, MutableMissionTypeListModel> mSucceedCallback;

    public MissionListAPI(ImmutableSessionModel session) : base(session)
    {
        mPath = "/mission/list";
    }

    public void RegisterCallback(Action<AppAPI, MutableMissionTypeListModel> succeedCallback, Action<AppAPI, APIError> failureCallback)
    {
        mSucceedCallback = succeedCallback;
        mFailureCallback = failureCallback;
    }

    protected override void OnSucceed(JSONNode node)
    {
        if (mSucceedCallback != null)
        {
            // A fresh model is built on each success, and only when a callback is registered; the
            // request carries no parameters from this class.
            MutableMissionTypeListModel mutableMissionTypeListModel = new MutableMissionTypeListModel(node);
            mSucceedCallback(this, mutableMissionTypeListModel);
        }
    }

    protected override void OnFailure(APIError error)
    {
        
    }
}
