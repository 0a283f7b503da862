/*
 * Searches for nearby opponents at /pvpbattle/nearsearch with a latitude, a longitude and an
 * optional ticket. The reply comes back as an ImmutablePvPBattleOpponentListModel. Unlike
 * PvPBattleFriendAPI, the list is passed on without changing its friend flags.
 */
using System;
using SimpleJSON;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Main.Models;

public class PvPBattleNearSearchAPI : AppAPI
{
	private Action<AppAPI, ImmutablePvPBattleOpponentListModel> mSucceedCallback;
	
	public PvPBattleNearSearchAPI(BraleZo.ReversiD.Models.ImmutableSessionModel session) : base(session)
	{
		mPath = "/pvpbattle/nearsearch";
		mIsMathingAPI = true;
	}

	public void RegisterCallback(Action<AppAPI, ImmutablePvPBattleOpponentListModel> succeedCallback, Action<AppAPI, APIError> failureCallback)
	{
		mSucceedCallback = succeedCallback;
		mFailureCallback = failureCallback;
	}

	public void Send(string ticket, double latitude, double longitude)
	{
		// A null ticket leaves the field out. lat and lon are always written.
		if (ticket != null) {
			mRequestData["ticket"] = ticket;
		}

		// Coordinates are stored as JSON doubles as given; no latitude or longitude range check
		// happens here.
		mRequestData["lat"].AsDouble = latitude;
		mRequestData["lon"].AsDouble = longitude;
		
		Send();
	}
	
	
	protected override void OnSucceed(JSONNode node)
	{
		if (mSucceedCallback != null) {
			ImmutablePvPBattleOpponentListModel model = new ImmutablePvPBattleOpponentListModel(node);
			mSucceedCallback(this, model);
		}
	}

	protected override void OnFailure(APIError err)
	{}
}
