/*
 * Joins a match on one team through /bwmatch/join; a successful reply carries no data, so the
 * callback receives only this API instance.
 */
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using SimpleJSON;
using System;

public class BWMatchJoinAPI : AppAPI
{
	private Action<AppAPI> mSucceedCallback;

	public BWMatchJoinAPI(ImmutableSessionModel session) : base(session)
	{
		mPath = "/bwmatch/join";
	}

	public void RegisterCallback(Action<AppAPI> succeedCallback, Action<AppAPI, APIError> failureCallback)
	{
		mSucceedCallback = succeedCallback;
		mFailureCallback = failureCallback;
	}

	public void Send(string bwmatchid, BWMatchTeam team)
	{
		mRequestData["bwmatch_id"] = bwmatchid;
		// The team is sent as its enum member name in lower case, the same encoding
		// BWMatchFriendAPI uses.
		mRequestData["team"] = team.ToString().ToLower();
		Send();
	}

	protected override void OnSucceed(JSONNode node)
	{
		if (mSucceedCallback != null)
		{
			mSucceedCallback(this);
		}
	}

	protected override void OnFailure(APIError error)
	{
	}
}
