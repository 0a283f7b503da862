/*
 * Runs one quick-search matching request with the player's deck and an optional ticket. It returns
 * the opponent found, if any, together with the ticket from the response. That ticket can be
 * passed back into the next Send on a later request.
 */
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Models;
using SimpleJSON;
using System;

public class PvPBattleQuickSearchAPI : AppAPI
{
	private Action<AppAPI, ImmutablePvPBattleOpponentModel, string> mSucceedCallback;

	public PvPBattleQuickSearchAPI(ImmutableSessionModel session)
		: base(session)
	{
		mPath = "/pvpbattle/quicksearch";
		mIsMathingAPI = true;
	}

	public void RegisterCallback(Action<AppAPI, ImmutablePvPBattleOpponentModel, string> succeedCallback, Action<AppAPI, APIError> failureCallback)
	{
		mSucceedCallback = succeedCallback;
		mFailureCallback = failureCallback;
	}

	public void Send(string ticket, ICardDeck deck)
	{
		// A null ticket simply leaves the field out, which is the case for the first request.
		if (ticket != null)
		{
			mRequestData["ticket"] = ticket;
		}

        // A trial deck id takes precedence. Only when it is null is the numbered deck sent, so
        // exactly one of trial_deck_id and deck_no is present.
        if (deck.TrialDeckId != null)
        {
            mRequestData["trial_deck_id"] = deck.TrialDeckId;
        }
        else
        {
            mRequestData["deck_no"] = deck.No.ToString();
        }

		Send();
	}

	protected override void OnSucceed(JSONNode node)
	{
		if (mSucceedCallback != null)
		{
			ImmutablePvPBattleOpponentModel opponent = null;
			// A response without a valid user_id yields a null opponent. The callback must
			// therefore handle null while still receiving the ticket.
			if (AppModel.ValidateJSONValue(node, "user_id"))
			{
				opponent = new ImmutablePvPBattleOpponentModel(node);
			}

			mSucceedCallback(this, opponent, (string)node["ticket"]);
		}
	}

	protected override void OnFailure(APIError error)
	{
	}
}
