/*
 * Checks PvP readiness between an owner and an opponent user at /pvpbattle/readycheck, sending
 * both ids as request fields.
 */
using System;
using SimpleJSON;
using pumpkin.events;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Main.Models;

public class PvPBattleReadyCheckAPI : AppAPI
{
    #region Constructor
    public PvPBattleReadyCheckAPI(ImmutableSessionModel session) : base(session)
    {
        this.mPath = "/pvpbattle/readycheck";
    }
    #endregion

    System.Action<AppAPI, string, ImmutablePvPBattleReadyAcceptModel> mSucceedCallback;

    public void RegisterCallback(System.Action<AppAPI, string, ImmutablePvPBattleReadyAcceptModel> succeedCallback, System.Action<AppAPI, APIError> failureCallback)
    {
        this.mSucceedCallback = succeedCallback;
        this.mFailureCallback = failureCallback;
    }
    
    public void Send(string ownerUserId, string opponentUserId)
    {
		mRequestData["owner_user_id"]    = ownerUserId;
		mRequestData["opponent_user_id"] = opponentUserId;
		Send();
    }

    protected override void OnSucceed(JSONNode node)
    {
        if (mSucceedCallback != null)
        {
            // The battle number is taken from the response as a string and passed alongside an
            // accept model built from the same node, so the callback gets both. That number can
            // then be sent with PvPBattleReadyAcceptAPI.
            string pvpBattleNo = node["pvp_battle_no"];
            var model = new ImmutablePvPBattleReadyAcceptModel(node);
            mSucceedCallback(this, pvpBattleNo, model);
        }
    }

    protected override void OnFailure(APIError error)
    {
    }
}
