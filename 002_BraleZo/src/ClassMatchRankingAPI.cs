/*
 * Fetches the class match ranking for a season and a ranking type, both sent as strings, and hands
 * the parsed ImmutableClassMatchRankingListModel to the success callback.
 */
using System;
using SimpleJSON;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Main.Models;

public class ClassMatchRankingAPI : AppAPI
{
	public ClassMatchRankingAPI (ImmutableSessionModel session) : base (session)
	{
		mPath = "/classmatch/ranking";
		// The cup ranking request sets mAllowedPlainText the same way.
		this.mAllowedPlainText = true;
	}
	
	public void RegisterCallback (Action<AppAPI, ImmutableClassMatchRankingListModel> succeedCallback, Action<AppAPI, APIError> failureCallback)
	{
		this.mSucceedCallback = succeedCallback;
		this.mFailureCallback = failureCallback;
	}
	
	public void Send (string season, string type)
	{
		// Both values are written as given; neither a null season nor a null type is checked here.
		mRequestData ["season"] = season;
		mRequestData ["type"] = type;
		Send ();
	}
	
	protected override void OnSucceed (JSONNode node)
	{
		if (mSucceedCallback != null) {
			ImmutableClassMatchRankingListModel ranking = new ImmutableClassMatchRankingListModel (node);
			mSucceedCallback (this, ranking);
		}
	}
	
	protected override void OnFailure (APIError error)
	{
	}
	
	private Action<AppAPI, ImmutableClassMatchRankingListModel> mSucceedCallback;
}
