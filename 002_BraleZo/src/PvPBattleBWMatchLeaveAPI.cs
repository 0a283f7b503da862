/*
 * Sends a ticket to /pvpbattle/bwmatchleave. The static Send creates an instance with no callbacks
 * and fires the request, so its result is not reported. The instance Send is for callers that
 * register callbacks first.
 */
using System;
using SimpleJSON;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Main.Models;

public class PvPBattleBWMatchLeaveAPI : AppAPI
{
	private Action<AppAPI> mSucceedCallback;
	
	public PvPBattleBWMatchLeaveAPI(BraleZo.ReversiD.Models.ImmutableSessionModel session) : base(session)
	{
		mPath = "/pvpbattle/bwmatchleave";
		mIsMathingAPI = true;
	}

	/// <summary>
	/// A null ticket returns before any instance is created.
	/// </summary>
	static public void Send(BraleZo.ReversiD.Models.ImmutableSessionModel session, string ticket)
	{
		if (ticket == null) { return; }

		PvPBattleBWMatchLeaveAPI api = new PvPBattleBWMatchLeaveAPI(session);
		api.Send(ticket);
	}

	public void RegisterCallback(Action<AppAPI> succeedCallback, Action<AppAPI, APIError> failureCallback)
	{
		mSucceedCallback = succeedCallback;
		mFailureCallback = failureCallback;
	}

	public void Send(string ticket)
	{
		// A null ticket logs an error and sends nothing. The static overload never reaches this
		// branch because it checks for null first.
		if (ticket == null) {
			UnityEngine.Debug.LogError("ticket is invalid.\n");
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
