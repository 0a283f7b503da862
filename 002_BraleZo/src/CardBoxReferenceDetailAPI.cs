/*
 * Requests reference details for a list of card ids. Send copies each id string into a JSON array
 * under "card_id" and calls the base Send, and OnSucceed wraps the response in an
 * ImmutableReferenceDetailListModel for the registered callback.
 */
using System;
using System.Collections.Generic;
using SimpleJSON;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Main.Models;

public class CardBoxReferenceDetailAPI : AppAPI
{
	public CardBoxReferenceDetailAPI (ImmutableSessionModel session) : base (session)
	{
		mPath = "/cardbox/referencedetail";
		// The doc, both ranking and the enemy deck requests set mAllowedPlainText the same way;
		// the other requests here leave it untouched.
		this.mAllowedPlainText = true;
	}
	
	public void RegisterCallback (Action<AppAPI, ImmutableReferenceDetailListModel> succeedCallback, Action<AppAPI, APIError> failureCallback)
	{
		this.mSucceedCallback = succeedCallback;
		this.mFailureCallback = failureCallback;
	}

	public void Send (List<string> cards)
	{
		JSONArray arr = new JSONArray ();
		// A null list throws here; an empty list sends an empty array.
		foreach (string c in cards) {
			arr.Add (c);
		}
		
		mRequestData ["card_id"] = arr;
		Send ();
	}
	
	protected override void OnSucceed (JSONNode node)
	{
		if (mSucceedCallback != null) {
			ImmutableReferenceDetailListModel refdetails = new ImmutableReferenceDetailListModel (node);
			mSucceedCallback (this, refdetails);
		}
	}
	
	protected override void OnFailure (APIError error)
	{
		
	}
	private Action<AppAPI, ImmutableReferenceDetailListModel> mSucceedCallback;
}
