/*
 * Fetches an opponent's trial deck by user id and trial deck id. On success it returns the deck as
 * a CardDeckModel whose type is always TRIAL_DECK.
 */
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Models;
using SimpleJSON;
using System;

public class PvPBattleOpponentTrialDeckAPI : AppAPI
{
    private Action<AppAPI, CardDeckModel> mSucceedCallback;

    public PvPBattleOpponentTrialDeckAPI(ImmutableSessionModel session)
        : base(session)
    {
        mPath = "/pvpbattle/opponenttrialdeck";
    }

    public void RegisterCallback(Action<AppAPI, CardDeckModel> succeedCallback, Action<AppAPI, APIError> failureCallback)
    {
        mSucceedCallback = succeedCallback;
        mFailureCallback = failureCallback;
    }

    public void Send(string opponentUserId, string opponentTrialDeckId)
    {
        mRequestData["opponent_user_id"] = opponentUserId.ToString();
        mRequestData["opponent_trial_deck_id"] = opponentTrialDeckId;

        Send();
    }

    protected override void OnSucceed(JSONNode node)
    {
        // デッキを作成して返す
        if (mSucceedCallback != null)
        {
            // No card box is built here: the deck model is given null for it. The regular opponent
            // deck API builds one from the response's "card" array.
            var deck = new CardDeckModel(DeckType.TRIAL_DECK, node, null);
            mSucceedCallback(this, deck);
        }
    }

    protected override void OnFailure(APIError error)
    {
    }
}
