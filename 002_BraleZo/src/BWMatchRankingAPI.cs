/*
 * Loads a ranking for one match from /bwmatch/ranking and wraps the reply in an
 * ImmutableBWMatchRankingListModel; the kind of ranking is a string the caller supplies.
 */
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Models;
using SimpleJSON;
using System;

public class BWMatchRankingAPI : AppAPI
{
	private Action<AppAPI, ImmutableBWMatchRankingListModel> mSucceedCallback;

	public BWMatchRankingAPI(ImmutableSessionModel session) : base(session)
	{
		mPath = "/bwmatch/ranking";
		// Because this is set in the constructor, the inherited flag applies to every request this
		// instance sends.
		mAllowedPlainText = true;
	}

	public void RegisterCallback(Action<AppAPI, ImmutableBWMatchRankingListModel> succeedCallback, Action<AppAPI, APIError> failureCallback)
	{
		mSucceedCallback = succeedCallback;
		mFailureCallback = failureCallback;
	}

	public void Send(string bwmatchid, string type)
	{
		mRequestData["bwmatch_id"] = bwmatchid;
		// The type string is passed through as given, with no checking.
		mRequestData["type"] = type;
		Send();
	}

	protected override void OnSucceed(JSONNode node)
	{
		if (mSucceedCallback != null)
		{
			ImmutableBWMatchRankingListModel obj = new ImmutableBWMatchRankingListModel(node);
			mSucceedCallback(this, obj);
		}
	}

	protected override void OnFailure(APIError error)
	{
	}
}
