/*
 * Requests a match at /pvpbattle/cup for a cup id and deck number, with an optional ticket. The
 * success callback gets an opponent model and the reply's ticket. The opponent is null whenever
 * the reply has no valid user_id.
 */
using System;
using SimpleJSON;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Main.Models;

public class PvPBattleCupAPI : AppAPI
{
	private Action<AppAPI, ImmutablePvPBattleOpponentModel, string> mSucceedCallback;

	public PvPBattleCupAPI(BraleZo.ReversiD.Models.ImmutableSessionModel session) : base(session)
	{
		mPath = "/pvpbattle/cup";
		mIsMathingAPI = true;
	}

	public void RegisterCallback(Action<AppAPI, ImmutablePvPBattleOpponentModel, string> succeedCallback, Action<AppAPI, APIError> failureCallback)
	{
		mSucceedCallback = succeedCallback;
		mFailureCallback = failureCallback;
	}

	public void Send(string cupId, string ticket, int deckNo)
	{
		mRequestData["cup_id"] = cupId;
		mRequestData["deck_no"].AsInt = deckNo;

		// The ticket is added only when it is not null. cup_id and deck_no are written
		// unconditionally.
		if (ticket != null) {
			mRequestData["ticket"] = ticket;
		}
		Send();
	}

	protected override void OnSucceed(JSONNode node)
	{
		if (mSucceedCallback != null) {
			ImmutablePvPBattleOpponentModel opp = null;
			// Null is passed as the opponent unless user_id validates, so callers must check
			// before use.
			if (AppModel.ValidateJSONValue(node, "user_id")) {
				opp = new ImmutablePvPBattleOpponentModel(node);
			}
			mSucceedCallback(this, opp, node["ticket"]);
		}
	}

	protected override void OnFailure(APIError err)
	{}
}
