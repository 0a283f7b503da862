/*
 * Sends the PvP battle ready request to /pvpbattle/ready with transaction use turned on. The
 * success callback gets an ImmutablePvPBattleReadyModel built from the response.
 */
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Models;
using pumpkin.events;

public class PvPBattleReadyAPI : AppAPI
{
    #region Constructor
	public PvPBattleReadyAPI(ImmutableSessionModel session)
        : base(session)
    {
        mPath = "/pvpbattle/ready";
		
		UseTransaction = true;
    }
    #endregion

	System.Action<AppAPI, ImmutablePvPBattleReadyModel> mSucceedCallback;

    public void RegisterCallback(System.Action<AppAPI, ImmutablePvPBattleReadyModel> succeedCallback, System.Action<AppAPI, APIError> failureCallback)
    {
        this.mSucceedCallback = succeedCallback;
        this.mFailureCallback = failureCallback;
    }
    
    /// <summary>
    /// Packs five fields into the request before sending. The board id goes under board_type_id and
    /// the guest user under opponent_user_id. The matching time is sent as a double and defaults to
    /// 0.0 when omitted.
    /// </summary>
    public void Send(string pvpType, string boradId, string guestUserId, string roomId, double matchingTimeSeconds = 0.0)
    {
    	mRequestData["pvp_type"]        = pvpType;
    	mRequestData["board_type_id"]   = boradId;
    	mRequestData["opponent_user_id"] = guestUserId;
	    mRequestData["roomid"]          = roomId;
        mRequestData["matching_time_sec"].AsDouble = matchingTimeSeconds;
	    Send();
    }

    protected override void OnSucceed(SimpleJSON.JSONNode node)
    {
        if (this.mSucceedCallback != null)
        {
            var model = new ImmutablePvPBattleReadyModel(node);
            mSucceedCallback(this, model);
        }
    }

    protected override void OnFailure(APIError error)
    {
    }
}
