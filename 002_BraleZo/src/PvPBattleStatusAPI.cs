/*
 * Fetches the current PvP battle status and passes it to the success callback as a status model
 * parsed from the response. Its constructor takes no session argument.
 */
using BraleZo.ReversiD.Main.Models;
using SimpleJSON;
using System;

public class PvPBattleStatusAPI : AppAPI
{
    private Action<AppAPI, ImmutablePvPBattleStatusModel> mSucceedCallback;

    public PvPBattleStatusAPI()
    {
        mPath = "/pvpbattle/status";
        mAllowedPlainText = true;
    }

    public void RegisterCallback(Action<AppAPI, ImmutablePvPBattleStatusModel> succeedCallback, Action<AppAPI, APIError> failureCallback)
    {
        mSucceedCallback = succeedCallback;
        mFailureCallback = failureCallback;
    }

    protected override void OnSucceed(JSONNode data)
    {
        if (mSucceedCallback != null)
        {
            ImmutablePvPBattleStatusModel model = new ImmutablePvPBattleStatusModel(data);
            mSucceedCallback(this, model);
        }
    }

    protected override void OnFailure(APIError error)
    {
    }
}
