/*
 * Checks the player's PvP penalty state. It posts to the penalty check path with no extra request
 * fields and passes the raw response JSON unchanged to the success callback. Callers read the
 * fields they need themselves.
 */
using BraleZo.ReversiD.Models;
using SimpleJSON;
using System;

public class PvPBattlePenaltyCheckAPI : AppAPI
{
    private Action<AppAPI, JSONNode> mSucceedCallback;

    public PvPBattlePenaltyCheckAPI(ImmutableSessionModel session) : base(session)
    {
        mPath = "/pvpbattle/penaltycheck";
    }

    public void RegisterCallback(Action<AppAPI, JSONNode> succeedCallback, Action<AppAPI, APIError> failureCallback)
    {
        mSucceedCallback = succeedCallback;
        mFailureCallback = failureCallback;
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
