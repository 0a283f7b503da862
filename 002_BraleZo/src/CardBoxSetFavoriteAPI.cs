/*
 * Sends the given favorite cards as uqids under "favorite_card_uqid"; success only notifies the
 * callback, and nothing is read from the response.
 */
using System;
using System.Collections.Generic;
using SimpleJSON;
using BraleZo.ReversiD.Models;

public class CardBoxSetFavoriteAPI : AppAPI
{
	public CardBoxSetFavoriteAPI (ImmutableSessionModel session) : base (session)
	{
		mPath = "/cardbox/setfavorite";
	}
	
	public void Send (List<ImmutableCardModel> favoriteList)
	{
		// The list is kept in mFavorite, but the uqids are copied into the array right away, so
		// later edits to the list do not change this request.
		mFavorite = favoriteList;
		
		JSONArray arr = new JSONArray ();
		foreach (ImmutableCardModel card in mFavorite) {
			arr.Add (card.UqId);
		}
		mRequestData ["favorite_card_uqid"] = arr;
		Send ();
	}
	
	public void RegisterCallback (Action<AppAPI> succeedCallback, Action<AppAPI, APIError> failureCallback)
	{
		this.mSucceedCallback = succeedCallback;
		this.mFailureCallback = failureCallback;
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
	private List<ImmutableCardModel> mFavorite;
}
