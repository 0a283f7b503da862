/*
 * Requests an opponent's deck for a PvP battle by user id, optional deck number and deck type,
 * then builds a CardDeckModel with a card box from the response. Send must run before the response
 * arrives on the same instance, because the deck type it stores is what OnSucceed uses.
 */
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Models;
using SimpleJSON;
using System;
using UnityEngine;

public class PvPBattleOpponentDeckAPI : AppAPI
{
    private Action<AppAPI, CardDeckModel> mSucceedCallback;

    /// <summary>
    /// Remembered from the last Send call. OnSucceed uses it as the type of the deck model it
    /// builds.
    /// </summary>
    private DeckType mDeckType;

    public PvPBattleOpponentDeckAPI(ImmutableSessionModel session)
        : base(session)
    {
        mPath = "/pvpbattle/opponentdeck";
    }

    public void RegisterCallback(Action<AppAPI, CardDeckModel> succeedCallback, Action<AppAPI, APIError> failureCallback)
    {
        mSucceedCallback = succeedCallback;
        mFailureCallback = failureCallback;
    }

    public void Send(string opponentUserId, int opponentDeckNo = 0, DeckType deckType = DeckType.NORMAL)
    {
        mDeckType = deckType;
        mRequestData["opponent_user_id"] = opponentUserId.ToString();

        // A deck number of 0 (the default) or less leaves opponent_deck_no out. deck_type is sent
        // only for CUP and CLASS_MATCH, as the lower-cased enum name, so NORMAL sends no type
        // field.
        if (opponentDeckNo > 0)
        {
            // 対戦相手の登録デッキIDを送信
            mRequestData["opponent_deck_no"] = opponentDeckNo.ToString();
        }
        // デッキ種別を送信
        if (deckType == DeckType.CUP || deckType == DeckType.CLASS_MATCH)
        {
            // 特殊デッキだったら
            mRequestData["deck_type"] = deckType.ToString().ToLower();
        }
        else if (deckType == DeckType.TRIAL_DECK)
        {
            // トライアルデッキはこちらでは利用できない
            UnityEngine.Debug.LogError("トライアルデッキはこのAPIでは取得できません。ロジックエラーです。");
        }
        


        Send();
    }

    protected override void OnSucceed(JSONNode node)
    {
        // デッキを作成して返す
        if (mSucceedCallback != null)
        {
            // The card box is built from the response's "card" array and handed to the deck model.
            // The trial deck API passes null here instead.
            var cardBox = new CardBoxModel(node["card"].AsArray);
            var deck = new CardDeckModel(mDeckType, node, cardBox);
            mSucceedCallback(this, deck);
        }
    }

    protected override void OnFailure(APIError error)
    {
    }
}
