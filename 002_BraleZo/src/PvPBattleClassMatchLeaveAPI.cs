/*
 * Sends a ticket to /pvpbattle/classmatchleave. The static Send builds an instance with no
 * callbacks and fires the request, so its result is not reported. The instance Send suits callers
 * that register callbacks first.
 */
using System;
using SimpleJSON;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Main.Models;
using UnityEngine;

public class PvPBattleClassMatchLeaveAPI : AppAPI
{
	private Action<AppAPI> mSucceedCallback;
	
	public PvPBattleClassMatchLeaveAPI(BraleZo.ReversiD.Models.ImmutableSessionModel session) : base(session)
	{
		mPath = "/pvpbattle/classmatchleave";
		mIsMathingAPI = true;
	}

	static public void Send(BraleZo.ReversiD.Models.ImmutableSessionModel session, string ticket)
	{
		// A null ticket returns here, before any instance is created.
		if (ticket == null) { return; }

		PvPBattleClassMatchLeaveAPI api = new PvPBattleClassMatchLeaveAPI(session);
		api.Send(ticket);
	}

	public void RegisterCallback(Action<AppAPI> succeedCallback, Action<AppAPI, APIError> failureCallback)
	{
		mSucceedCallback = succeedCallback;
		mFailureCallback = failureCallback;
	}

	public void Send(string ticket)
	{
		// A null ticket logs an error and skips the request. The static overload never gets here
		// with null because it returns first.
		if (ticket == null) {
			Debug.LogError("ticket is invalid.\n");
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
