/*
 * Removes one deck. Send records the deck number in DeckNo and sends it as text, adding a
 * "deck_type" only for cup and class match decks. On success, that stored number goes to the
 * callback.
 */
using System;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Common;
using UnityEngine;
using SimpleJSON;

public class RemoveDeckAPI : AppAPI
{
	public RemoveDeckAPI (ImmutableSessionModel session) : base (session)
	{
		mPath = "/deck/removedeck";
	}
	
	public int DeckNo {
		get;
		private set;
	}
	
	public void RegisterCallback (Action<AppAPI, int> succeedCallback, Action<AppAPI, APIError> failureCallback)
	{
		this.mSucceedCallback = succeedCallback;
		this.mFailureCallback = failureCallback;
	}
	
	public void Send (ICardDeck deck)
	{
		// DeckNo is readable by callers and holds the number from the last Send; a null deck
		// throws here.
		DeckNo = deck.No;
		mRequestData ["deck_no"] = deck.No.ToString ();
		
		switch (deck.Type) {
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
			mSucceedCallback (this, DeckNo);
		}
	}
	
	protected override void OnFailure (APIError error)
	{
		
	}
	private Action<AppAPI, int> mSucceedCallback;
}
