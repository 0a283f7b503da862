/*
 * Fetches a cup ranking. Send writes the cup id and ranking type as strings and calls the base
 * Send, and the response becomes an ImmutableCupRankingListModel for the callback.
 */
using System;
using SimpleJSON;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Main.Models;

public class CupRankingAPI : AppAPI
{
	public CupRankingAPI (ImmutableSessionModel session) : base (session)
	{
		mPath = "/cup/ranking";
		// The class match ranking request sets mAllowedPlainText the same way.
		this.mAllowedPlainText = true;
	}
	
	public void Send (string cupId, string type)
	{
		// Both values are sent unchecked, and this overload does not keep them on the instance.
		mRequestData ["cup_id"] = cupId;
		mRequestData ["type"] = type;
		Send ();
	}
	
	public void RegisterCallback (Action<AppAPI, ImmutableCupRankingListModel> succeedCallback, Action<AppAPI, APIError> failureCallback)
	{
		this.mSucceedCallback = succeedCallback;
		this.mFailureCallback = failureCallback;
	}
	
	protected override void OnSucceed (JSONNode node)
	{
		if (mSucceedCallback != null) {
			ImmutableCupRankingListModel ranking = new ImmutableCupRankingListModel (node);
			mSucceedCallback (this, ranking);
		}
	}
	
	protected override void OnFailure (APIError error)
	{
	}
	
	private Action<AppAPI, ImmutableCupRankingListModel> mSucceedCallback;
}
