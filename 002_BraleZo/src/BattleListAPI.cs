/*
 * Requests the battle list from "/battle/list" and hands the registered success callback a
 * MutableBattleListModel built from the JSON response, along with this request object.
 */
using System;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Models;
using SimpleJSON;
using UnityEngine;
using UnityEngine.Networking;

public class BattleListAPI : AppAPI
{
    private Action<AppAPI, MutableBattleListModel> mSucceedCallback;
    public BattleListAPI( ImmutableSessionModel session ) : base ( session )
    {
        mPath = "/battle/list";
    }

    public void RegisterCallback(
        Action<AppAPI, MutableBattleListModel> succeedCallback,
        Action<AppAPI, APIError> failureCallback)
    {
        mSucceedCallback = succeedCallback;
        mFailureCallback = failureCallback;
    }

    protected override void OnSucceed(JSONNode node)
    {
        // With no success callback registered, the response node is dropped without building a
        // model.
        if (mSucceedCallback != null)
        {
            var battleListModel = new MutableBattleListModel(node);
            mSucceedCallback(this, battleListModel);
        }
    }

    protected override void OnFailure(APIError error)
    {
    }
}
