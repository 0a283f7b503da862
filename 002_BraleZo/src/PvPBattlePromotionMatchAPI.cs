/*
 * Asks /pvpbattle/promotionmatch for a promotion match opponent for a session. A successful
 * response is turned into an ImmutablePvPBattleOpponentModel for the success callback.
 */
using System;
using SimpleJSON;
using pumpkin.text;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Utils;

public class PvPBattlePromotionMatchAPI : AppAPI
{
    #region Constructor
    public PvPBattlePromotionMatchAPI(ImmutableSessionModel session)
        : base(session)
    {
        this.mPath = "/pvpbattle/promotionmatch";
    }
    #endregion

    System.Action<AppAPI, ImmutablePvPBattleOpponentModel> mSucceedCallback;

    public void RegisterCallback(System.Action<AppAPI, ImmutablePvPBattleOpponentModel> succeedCallback, System.Action<AppAPI, APIError> failureCallback)
    {
        this.mSucceedCallback = succeedCallback;
        this.mFailureCallback = failureCallback;
    }
    
    /// <summary>
    /// Writes tryCount as an integer under try_count in the request data, then sends through the
    /// inherited parameterless Send. For example, Send(2) sends try_count 2.
    /// </summary>
    public void Send(int tryCount)
    {
		mRequestData["try_count"].AsInt = tryCount;
		Send();
    }

    protected override void OnSucceed(JSONNode node)
    {
        if (this.mSucceedCallback != null)
        {
            var model = new ImmutablePvPBattleOpponentModel(node);
            this.mSucceedCallback(this, model);
        }
    }

    protected override void OnFailure(APIError error)
    {

    }
}
