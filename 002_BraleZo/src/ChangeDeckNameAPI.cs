/*
 * Renames a deck identified by type and number; success only notifies the callback, and the
 * response body is not read.
 */
using System;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Common;
using SimpleJSON;

public class ChangeDeckNameAPI : AppAPI
{
	public ChangeDeckNameAPI (ImmutableSessionModel session) : base (session)
	{
		mPath = "/deck/changename";
	}
	
	public void RegisterCallback (Action<AppAPI> succeedCallback, Action<AppAPI, APIError> failureCallback)
	{
		this.mSucceedCallback = succeedCallback;
		this.mFailureCallback = failureCallback;
	}
	
	public void Send(DeckType deckType, int deckNo, string newName)
	{
		// Only CUP and CLASS_MATCH add a "deck_type" key; any other deck type sends no type at
		// all.
		switch (deckType) {
		case DeckType.CUP:
			mRequestData ["deck_type"] = "cup";
			break;
		case DeckType.CLASS_MATCH:
			mRequestData ["deck_type"] = "class_match";
			break;
		}
		
		// The number goes out as text, so deck 3 becomes "3".
		mRequestData ["deck_no"] = deckNo.ToString ();
		
		// A null name leaves the key out, while an empty string is still sent.
		if (newName != null) {
			mRequestData ["name"] = newName;
		}
		
		Send ();
	}

	protected override void OnSucceed (JSONNode node)
	{
		if (mSucceedCallback != null) {
			mSucceedCallback (this);
		}
	}
	
	protected override void OnFailure (APIError error)
	{
		
	}
	
	private Action<AppAPI> mSucceedCallback;
}
