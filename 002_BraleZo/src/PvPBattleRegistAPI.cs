/*
 * Reports the end of a PvP battle. Send maps the local outcome and HP values into owner and
 * opponent fields, adds the KPI data from the DTO and posts the request. OnSucceed parses the
 * returned battle result for the callback.
 */
using BraleZo.ReversiD.Battles.Models;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.PvPs;
using SimpleJSON;
using System;
using UnityEngine;

public class PvPBattleRegistAPI : AppAPI
{
    private Action<AppAPI, ImmutableBattleResultModel> mSucceedCallback;

    public PvPBattleRegistAPI(ImmutableSessionModel session)
        : base(session)
    {
        mPath = "/pvpbattle/regist";
        mIgnoreAppVersionUpdate = true;
    }

    public void RegisterCallback(Action<AppAPI, ImmutableBattleResultModel> succeedCallback, Action<AppAPI, APIError> failureCallback)
    {
        mSucceedCallback = succeedCallback;
        mFailureCallback = failureCallback;
    }

    public void Send(string battleNo, BattleResult result, bool useAuto, int player_hp_remain, int opponent_hp_remain, int reversalCount, bool isNPCPenalty, BattleKPIDTO dto)
    {
        dto = dto ?? new BattleKPIDTO(null); // シーンをまたぐのでnullにしておく必要があります。

        mRequestData["pvp_battle_no"] = battleNo;
        // WIN and CLEAR send "win"; LOSE and GIVEUP send "lose". Any other result value leaves the
        // field unset.
        switch (result)
        {
        case BattleResult.WIN:
        case BattleResult.CLEAR:
            mRequestData["result"] = "win";
            break;
        case BattleResult.LOSE:
        case BattleResult.GIVEUP:
            mRequestData["result"] = "lose";
            break;
        }

        mRequestData["use_auto"].AsBool = useAuto;
        // Owner fields describe the host side, so a non-host client swaps its values. For example,
        // a non-host with player HP 30 and opponent HP 10 sends owner_hp_remain 10 and
        // opponent_hp_remain 30.
        mRequestData["owner_hp_remain"].AsInt = !PvP.Instance.IsHost ? opponent_hp_remain : player_hp_remain;
        mRequestData["opponent_hp_remain"].AsInt = !PvP.Instance.IsHost ? player_hp_remain : opponent_hp_remain;
        mRequestData["reversed_times"].AsInt = reversalCount;
                mRequestData["declare_penalty"].AsBool = isNPCPenalty;
                // The DTO adds its KPI fields to the same request object. When none was passed in,
                // the one built from null at the top of Send is used.
                dto.InjectDataAsJson(mRequestData);

        Send();
    }

    protected override void OnSucceed(JSONNode data)
    {
        if (mSucceedCallback != null)
        {
            var model = new ImmutableBattleResultModel(data);
            mSucceedCallback(this, model);
        }
    }

    protected override void OnFailure(APIError error)
    {
    }
}
