/*
 * Requests a match at /pvpbattle/colosseum for a colosseum id and deck number, with an optional
 * ticket. The success callback receives an opponent model and the reply's ticket. The opponent is
 * null when user_id does not validate.
 */
using System;
using SimpleJSON;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Main.Models;

public class PvPBattleColosseumAPI : AppAPI
{
	private Action<AppAPI, ImmutablePvPBattleOpponentModel, string> mSucceedCallback;

	public PvPBattleColosseumAPI(BraleZo.ReversiD.Models.ImmutableSessionModel session) : base(session)
	{
		mPath = "/pvpbattle/colosseum";
		mIsMathingAPI = true;
	}

	public void RegisterCallback(Action<AppAPI, ImmutablePvPBattleOpponentModel, string> succeedCallback, Action<AppAPI, APIError> failureCallback)
	{
		mSucceedCallback = succeedCallback;
		mFailureCallback = failureCallback;
	}

	public void Send(string colosseumId, string ticket, int deckNo)
	{
		// colosseum_id and deck_no are always written, even when colosseumId is null.
		mRequestData["colosseum_id"] = colosseumId;

		// A null ticket leaves the field out of the request.
		if (ticket != null) {
			mRequestData["ticket"] = ticket;
		}
		mRequestData["deck_no"].AsInt = deckNo;

		Send();
	}

	protected override void OnSucceed(JSONNode node)
	{
		if (mSucceedCallback != null) {
			ImmutablePvPBattleOpponentModel opp = null;
			// The model is built only when user_id validates. Otherwise callers get null but still
			// receive the ticket.
			if (AppModel.ValidateJSONValue(node, "user_id")) {
				opp = new ImmutablePvPBattleOpponentModel(node);
			}
			mSucceedCallback(this, opp, node["ticket"]);
		}
	}

	protected override void OnFailure(APIError err)
	{}
}
