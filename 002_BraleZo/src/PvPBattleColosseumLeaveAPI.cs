/*
 * Sends a ticket to /pvpbattle/colosseumleave. The static Send creates an instance without
 * callbacks and sends immediately, so nothing reports its result. The instance Send lets callers
 * register callbacks first.
 */
using System;
using SimpleJSON;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Main.Models;
using UnityEngine;

public class PvPBattleColosseumLeaveAPI : AppAPI
{
	private Action<AppAPI> mSucceedCallback;
	
	public PvPBattleColosseumLeaveAPI(BraleZo.ReversiD.Models.ImmutableSessionModel session) : base(session)
	{
		mPath = "/pvpbattle/colosseumleave";
		mIsMathingAPI = true;
	}

	static public void Send(BraleZo.ReversiD.Models.ImmutableSessionModel session, string ticket)
	{
		// A null ticket returns without creating an instance or logging.
		if (ticket == null) { return; }

		PvPBattleColosseumLeaveAPI api = new PvPBattleColosseumLeaveAPI(session);
		api.Send(ticket);
	}

	public void RegisterCallback(Action<AppAPI> succeedCallback, Action<AppAPI, APIError> failureCallback)
	{
		mSucceedCallback = succeedCallback;
		mFailureCallback = failureCallback;
	}

	public void Send(string ticket)
	{
		// A null ticket logs an error and sends nothing. The static overload screens out null
		// before calling here.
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
