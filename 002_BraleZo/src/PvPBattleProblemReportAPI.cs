/*
 * Reports a problem in a PvP battle by sending the battle number and a problem id. On success it
 * calls back with only the API object, since nothing from the response is read.
 */
using BraleZo.ReversiD.Models;
using SimpleJSON;
using System;

/// <summary>
/// 問題の報告
/// </summary>
public class PvPBattleProblemReportAPI : AppAPI
{
    private Action<AppAPI> mSucceedCallback;

    public PvPBattleProblemReportAPI(ImmutableSessionModel session)
        : base(session)
    {
        mPath = "/pvpbattle/problemreport";
    }

    public void RegisterCallback(Action<AppAPI> succeedCallback, Action<AppAPI, APIError> failureCallback)
    {
        mSucceedCallback = succeedCallback;
        mFailureCallback = failureCallback;
    }

    public void Send(string pvpBattleNo, string problemId)
    {
        // Both values are put into the request exactly as passed; no check or conversion is done
        // here.
        mRequestData["pvp_battle_no"] = pvpBattleNo;
        mRequestData["problem_id"] = problemId;

        Send();
    }

    protected override void OnSucceed(JSONNode node)
    {
        if (mSucceedCallback != null)
        {
            mSucceedCallback(this);
        }
    }

    protected override void OnFailure(APIError error)
    {
    }
}
