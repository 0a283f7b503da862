/*
 * Sells a list of cards. Send collects each card's uqid into a JSON array under "card_uqid" and
 * calls the base Send, and the response is turned into an ImmutableDistRewardsModel for the
 * success callback.
 */
using System;
using System.Collections.Generic;
using SimpleJSON;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Main.Models;

public class CardBoxSaleAPI : AppAPI
{
	public CardBoxSaleAPI (ImmutableSessionModel session) : base (session)
	{
		mPath = "/cardbox/sale";
	}
	
	public void Send (List<ImmutableCardModel> list)
	{
		JSONArray arr = new JSONArray ();
		// Only the uqids are sent; a null list throws here and an empty list sends an empty array.
		foreach (ImmutableCardModel card in list) {
			arr.Add (card.UqId);
		}
		mRequestData ["card_uqid"] = arr;
		
		Send ();
	}
	
	public void RegisterCallback (Action<AppAPI, ImmutableDistRewardsModel> succeedCallback, Action<AppAPI, APIError> failureCallback)
	{
		this.mSucceedCallback = succeedCallback;
		this.mFailureCallback = failureCallback;
	}
	
	protected override void OnSucceed (JSONNode node)
	{
		if (mSucceedCallback != null) {
			ImmutableDistRewardsModel rewards = new ImmutableDistRewardsModel (node);
			mSucceedCallback (this, rewards);
		}
	}
	
	protected override void OnFailure (APIError error)
	{
		
	}
	
	private Action<AppAPI, ImmutableDistRewardsModel> mSucceedCallback;
}
