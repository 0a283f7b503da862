/*
 * Fetches a deck by number from /pvpbattle/deck. Send records the deck type, sends deck_no as
 * text, and adds a lowercase deck_type for cup and class-match decks. OnSucceed builds a
 * CardBoxModel from the reply's card array and wraps it, with the recorded type, in a
 * CardDeckModel.
 */
using System;
using SimpleJSON;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Main.Models;
using UnityEngine;

public class PvPBattleDeckAPI : AppAPI
{
	private Action<AppAPI, CardDeckModel> mSucceedCallback;
	/// <summary>
	/// Kept from Send for OnSucceed, because the reply is not read for the deck type.
	/// </summary>
	private DeckType mDeckType;

	public PvPBattleDeckAPI(BraleZo.ReversiD.Models.ImmutableSessionModel session) : base(session)
	{
		mPath = "/pvpbattle/deck";
	}

	public void RegisterCallback(Action<AppAPI, CardDeckModel> succeedCallback, Action<AppAPI, APIError> failureCallback)
	{
		mSucceedCallback = succeedCallback;
		mFailureCallback = failureCallback;
	}

	public void Send(int deckNo, DeckType deckType)
	{
		mDeckType = deckType;

		mRequestData["deck_no"] = deckNo.ToString();

		// For example, DeckType.CLASS_MATCH becomes "class_match" through ToString and ToLower.
		// TRIAL_DECK only logs an error, and the request is still sent without deck_type. Other
		// types also send no deck_type.
		if (deckType == DeckType.CUP || deckType == DeckType.CLASS_MATCH) {
			// 小文字に変換して送る
			mRequestData["deck_type"] = deckType.ToString().ToLower();
		} else if (deckType == DeckType.TRIAL_DECK) {
			Debug.LogError("トライアルデッキはこのAPIでは取得できません。ロジックエラーです。");
		}

		Send();
	}

	protected override void OnSucceed(JSONNode node)
	{
		if (mSucceedCallback != null) {
			// The cards come from the "card" array, while the model itself receives the whole
			// node.
			CardBoxModel cardBoxModel = new CardBoxModel(node["card"].AsArray);

			CardDeckModel model = new CardDeckModel(mDeckType, node, cardBoxModel);
			mSucceedCallback(this, model);
		}
	}

	protected override void OnFailure(APIError err)
	{}
}
