/*
 * Accepts a pending PvP battle by its number through /pvpbattle/readyaccept. On success it passes
 * an ImmutablePvPBattleReadyAcceptModel built from the response to the callback.
 */
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Models;

public class PvPBattleReadyAcceptAPI : AppAPI
{
    #region Constructor
    public PvPBattleReadyAcceptAPI(ImmutableSessionModel session)
        : base(session)
    {
        this.mPath = "/pvpbattle/readyaccept";
    }
    #endregion

    System.Action<AppAPI, ImmutablePvPBattleReadyAcceptModel> mSucceedCallback;

    public void RegisterCallback(
        System.Action<AppAPI, ImmutablePvPBattleReadyAcceptModel> succeedCallback, 
        System.Action<AppAPI, APIError> failureCallback
    ) {
        this.mSucceedCallback = succeedCallback;
        this.mFailureCallback = failureCallback;
    }

    /// <summary>
    /// The battle number is sent as a string under pvp_battle_no, the same key that
    /// PvPBattleReadyCheckAPI reads from its response.
    /// </summary>
    public void Send(string pvpBattleNo)
    {
		mRequestData["pvp_battle_no"] = pvpBattleNo;
		Send();
    }

    protected override void OnSucceed(SimpleJSON.JSONNode node)
    {
        if (this.mSucceedCallback != null)
        {
            var model = new ImmutablePvPBattleReadyAcceptModel(node);
            mSucceedCallback(this, model);
        }
    }

    protected override void OnFailure(APIError error)
    {
    }
}
