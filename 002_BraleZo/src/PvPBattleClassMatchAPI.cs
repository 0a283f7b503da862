/*
 * Requests a class match at /pvpbattle/classmatch with a deck number and an optional ticket,
 * season and date. The success callback gets an opponent model and the reply's ticket. The
 * opponent is null when the reply lacks user_id.
 */
using System;
using SimpleJSON;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Main.Models;

public class PvPBattleClassMatchAPI : AppAPI
{
	private Action<AppAPI, ImmutablePvPBattleOpponentModel, string> mSucceedCallback; // API, 対戦相手情報, ticket

	public PvPBattleClassMatchAPI(BraleZo.ReversiD.Models.ImmutableSessionModel session) : base(session)
	{
		mPath = "/pvpbattle/classmatch";
		mIsMathingAPI = true;
	}

	public void RegisterCallback(Action<AppAPI, ImmutablePvPBattleOpponentModel, string> succeedCallback, Action<AppAPI, APIError> failureCallback)
	{
		mSucceedCallback = succeedCallback;
		mFailureCallback = failureCallback;
	}

	public void Send(string ticket, int deckNo, string season, string date)
	{
		// Each string argument is written only when it is not null, so ticket, season and date can
		// each be left out on their own. deck_no is always written.
		if (ticket != null) {
			mRequestData["ticket"] = ticket;
		}

		mRequestData["deck_no"].AsInt = deckNo;

		if (season != null) {
			mRequestData["class_match_season"] = season;
		}
		if (date != null) {
			mRequestData["class_match_date"] = date;
		}

		Send();
	}

	protected override void OnSucceed(JSONNode node)
	{
		if (mSucceedCallback != null) {
			ImmutablePvPBattleOpponentModel opp = null;
			// Without a valid user_id, null is passed as the opponent; the ticket is still
			// forwarded.
			if (AppModel.ValidateJSONValue(node, "user_id")) {
				opp = new ImmutablePvPBattleOpponentModel(node);
			}
			mSucceedCallback(this, opp, node["ticket"]);
		}
	}

	protected override void OnFailure(APIError err)
	{}
}
