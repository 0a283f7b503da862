/*
 * Fetches two numbers, battle_no and pvp_battle_no, from "/member/getbattleno" and passes them to
 * the success callback as strings, in that order.
 */
using System;
using UnityEngine;
using SimpleJSON;

using BraleZo.ReversiD.Models;

//対戦番号取得
public class GetBattleNoAPI : AppAPI
{
    private Action<AppAPI, string, string> mSucceedCallback;          // コールバック

    public GetBattleNoAPI(ImmutableSessionModel session) : base(session)
    {
        mPath = "/member/getbattleno";
    }

    public void RegisterCallback(Action<AppAPI, string, string> succeedCallback, Action<AppAPI, APIError> failureCallback)
    {
        mSucceedCallback = succeedCallback;
        mFailureCallback = failureCallback;
    }

    protected override void OnSucceed(JSONNode node)
    {
        // The response is read only when a callback is registered; otherwise a success produces no
        // further action.
        if (mSucceedCallback != null)
        {
            string singleBattleNo = node["battle_no"];
            string multiBattleNo = node["pvp_battle_no"];
            mSucceedCallback(this, singleBattleNo, multiBattleNo);
        }
    }

    protected override void OnFailure(APIError error)
    {
        
    }
}
