/*
 * Sends the PvP penalty expiation request. On success it gives the callback two things from the
 * same response node: the "result" string and a battle result model.
 */
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Models;
using SimpleJSON;
using System;

public class PvPBattlePenaltyExpiateAPI : AppAPI
{
    private Action<AppAPI, string, ImmutableBattleResultModel> mSucceedCallback;

    public PvPBattlePenaltyExpiateAPI(ImmutableSessionModel session) : base(session)
    {
        mPath = "/pvpbattle/penaltyexpiate";
    }
    
    public void RegisterCallback(Action<AppAPI, string, ImmutableBattleResultModel> succeedCallback, Action<AppAPI, APIError> failureCallback)
    {
        mSucceedCallback = succeedCallback;
        mFailureCallback = failureCallback;
    }
    
    protected override void OnSucceed(JSONNode data)
    {
        if (mSucceedCallback != null)
        {
            var model = new ImmutableBattleResultModel(data);
            // The (string) cast uses SimpleJSON's conversion of the "result" node. The model is
            // built from the whole node, not only that field.
            mSucceedCallback(this, (string)data["result"], model);
        }
    }

    protected override void OnFailure(APIError error)
    {
    }
}
