/*
 * Asks the /bwmatch/friend endpoint for the friends tied to one match and team, and turns the
 * reply into an ImmutableFriendListModel. Register callbacks before calling Send(bwmatchid, team),
 * which fills the request data and then calls the inherited Send.
 */
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Models;
using SimpleJSON;
using System;

public class BWMatchFriendAPI : AppAPI
{
	private Action<AppAPI, ImmutableFriendListModel> mSucceedCallback;

	public BWMatchFriendAPI(ImmutableSessionModel session) : base(session)
	{
		mPath = "/bwmatch/friend";
	}

	public void RegisterCallback(Action<AppAPI, ImmutableFriendListModel> succeedCallback, Action<AppAPI, APIError> failureCallback)
	{
		mSucceedCallback = succeedCallback;
		mFailureCallback = failureCallback;
	}

	public void Send(string bwmatchid, BWMatchTeam team)
	{
		mRequestData["bwmatch_id"] = bwmatchid;
		// The team is sent as the name of its enum member, in lower case.
		mRequestData["team"] = team.ToString().ToLower();
		Send();
	}

	protected override void OnSucceed(JSONNode node)
	{
		if (mSucceedCallback != null)
		{
			ImmutableFriendListModel obj = new ImmutableFriendListModel(node);
			mSucceedCallback(this, obj);
		}
	}

	protected override void OnFailure(APIError error)
	{
	}
}
