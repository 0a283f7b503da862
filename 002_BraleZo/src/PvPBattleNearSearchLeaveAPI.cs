/*
 * Sends a ticket to /pvpbattle/nearsearchleave. The static Send builds an instance with no
 * callbacks and fires the request, so its result is not reported. The instance Send is for callers
 * that register callbacks first.
 */
using System;
using SimpleJSON;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Main.Models;
using UnityEngine;

public class PvPBattleNearSearchLeaveAPI : AppAPI
{
	private Action<AppAPI> mSucceedCallback;
	
	public PvPBattleNearSearchLeaveAPI(BraleZo.ReversiD.Models.ImmutableSessionModel session) : base(session)
	{
		mPath = "/pvpbattle/nearsearchleave";
		mIsMathingAPI = true;
	}

	static public void Send(BraleZo.ReversiD.Models.ImmutableSessionModel session, string ticket)
	{
		// A null ticket returns before an instance is created.
		if (ticket == null) { return; }

		PvPBattleNearSearchLeaveAPI api = new PvPBattleNearSearchLeaveAPI(session);
		api.Send(ticket);
	}

	public void RegisterCallback(Action<AppAPI> succeedCallback, Action<AppAPI, APIError> failureCallback)
	{
		mSucceedCallback = succeedCallback;
		mFailureCallback = failureCallback;
	}

	public void Send(string ticket)
	{
		// Unlike the other leave requests in this group, a null ticket here returns silently,
		// without logging.
		if (ticket == null) {
			return;
		}
		mRequestData["ticket"] = ticket;

		this.Send();
	}

	protected override void OnSucceed(SimpleJSON.JSONNode node)
	{
		if (mSucceedCallback != null) {
			mSucceedCallback(this);
		}
	}

	protected override void OnFailure(APIError err)
	{}
}
