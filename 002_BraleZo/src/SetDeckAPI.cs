/*
 * Saves a deck. Send writes the deck number, the leader card uqid, the uqids of the deck's cards,
 * an optional name and, for cup and class match decks, a deck type, then calls the base Send.
 * Success returns the same CardDeckModel that was sent, not one parsed from the response.
 */
using System;
using SimpleJSON;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main.Models;

public class SetDeckAPI : AppAPI
{
	public SetDeckAPI (ImmutableSessionModel session) : base (session)
	{
		mPath = "/deck/setdeck";
	}
	
	public void RegisterCallback (Action<AppAPI, CardDeckModel> succeedCallback, Action<AppAPI, APIError> failureCallback)
	{
		this.mSucceedCallback = succeedCallback;
		this.mFailureCallback = failureCallback;
	}
	
	public void Send (CardDeckModel cardDeck)
	{
		mCardDeck = cardDeck;
		
		mRequestData ["deck_no"] = cardDeck.No.ToString ();
		
		if (cardDeck.LeaderCardUqId == null) {
			// A missing leader is only logged; the request is still built and sent.
			UnityEngine.Debug.LogError ("Must set leader card uqid.");
		}
		
		mRequestData ["leader_card_uqid"] = cardDeck.LeaderCardUqId;
		
		JSONArray array = new JSONArray ();
		foreach (ImmutableCardModel card in mCardDeck) {
			array.Add (card.UqId);
		}
		mRequestData ["card_uqid"] = array;
		
		// Null or empty names are left out, unlike the rename request, which still sends an empty
		// string.
		if (!String.IsNullOrEmpty (cardDeck.DeckName)) {
			mRequestData ["name"] = cardDeck.DeckName;
		}
		
		switch (cardDeck.Type) {
		case DeckType.CUP:
			mRequestData ["deck_type"] = "cup";
			break;
		case DeckType.CLASS_MATCH:
			mRequestData ["deck_type"] = "class_match";
			break;
		}	
		
		Send ();
	}
	
	protected override void OnSucceed (JSONNode node)
	{
		if (mSucceedCallback != null) {
			mSucceedCallback (this, mCardDeck);
		}
	}
	
	protected override void OnFailure (APIError error)
	{
		
	}
	
	private Action<AppAPI, CardDeckModel> mSucceedCallback;
	private CardDeckModel mCardDeck;
}
