/*
 * Requests a match at /pvpbattle/bwmatch for a given bwmatch_id and deck number. The success
 * callback gets an opponent model and the reply's ticket. When the reply lacks user_id, the
 * opponent is null but the ticket is still passed on.
 */
using System;
using SimpleJSON;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Main.Models;

public class PvPBattleBWMatchAPI : AppAPI
{
	private Action<AppAPI, ImmutablePvPBattleOpponentModel, string> mSucceedCallback; // API, 対戦相手情報, ticket

	public PvPBattleBWMatchAPI(BraleZo.ReversiD.Models.ImmutableSessionModel session) : base(session)
	{
		mPath = "/pvpbattle/bwmatch";
		mIsMathingAPI = true;
	}

	public void RegisterCallback(Action<AppAPI, ImmutablePvPBattleOpponentModel, string> succeedCallback, Action<AppAPI, APIError> failureCallback)
	{
		mSucceedCallback = succeedCallback;
		mFailureCallback = failureCallback;
	}

	public void Send(string bwMatchId, string ticket, int deckNo)
	{
		mRequestData["bwmatch_id"] = bwMatchId;
		mRequestData["deck_no"].AsInt = deckNo;

		// A null ticket leaves the field out of the request, so a call can go out without one.
		if (ticket != null) {
			mRequestData["ticket"] = ticket;
		}

		Send();
	}

	protected override void OnSucceed(JSONNode node)
	{
		if (mSucceedCallback != null) {
			ImmutablePvPBattleOpponentModel opp = null;
			// The opponent model is built only when user_id validates. Otherwise null is passed,
			// and callers must check it before use.
			if (AppModel.ValidateJSONValue(node, "user_id")) {
				opp = new ImmutablePvPBattleOpponentModel(node);
			}
			mSucceedCallback(this, opp, node["ticket"]);
		}
	}

	protected override void OnFailure(APIError err)
	{}
}
