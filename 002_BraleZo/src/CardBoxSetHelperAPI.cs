/*
 * Sets one card as the helper for a tribe. Send maps the Tribe to a number and sends it as
 * "element" together with the card uqid, and success just notifies the callback.
 */
using System;
using System.Collections.Generic;
using SimpleJSON;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Common;

public class CardBoxSetHelperAPI : AppAPI
{
	public CardBoxSetHelperAPI (ImmutableSessionModel session) : base (session)
	{
		mPath = "/cardbox/sethelper";
	}
	
	public void Send (Tribe tribe, string uqId)
	{
		this.mTribe = tribe;
		this.mUqId = uqId;
		
		Dictionary<Tribe, int> TribeMap = new Dictionary<Tribe, int>() {
			{Tribe.GOD,1},
			{Tribe.DEMON,2},
			{Tribe.DRAGON,3}
		};
		
		// The map covers only GOD, DEMON and DRAGON, so Tribe.DEMON sends 2; any other Tribe value
		// throws KeyNotFoundException before the request goes out.
		mRequestData ["element"].AsInt = TribeMap [mTribe];
		mRequestData ["card_uqid"] = mUqId;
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
	private Tribe mTribe;
	private string mUqId;
}
