/*
 * Asks /pvpbattle/live for a server and passes the reply's live_server string to the success
 * callback. This class has no Send overload, so callers use the inherited Send after registering
 * callbacks.
 */
using System;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Main.Models;

public class PvPBattleLiveAPI : AppAPI
{
	private Action<AppAPI, string> mSucceedCallback;

	public PvPBattleLiveAPI(BraleZo.ReversiD.Models.ImmutableSessionModel session) : base(session)
	{
		mPath = "/pvpbattle/live";
		mAllowedPlainText = true;
	}

	public void RegisterCallback(Action<AppAPI, string> succeedCallback, Action<AppAPI, APIError> failureCallback)
	{
		mSucceedCallback = succeedCallback;
		mFailureCallback = failureCallback;
	}

	protected override void OnSucceed(SimpleJSON.JSONNode data)
	{
		if (mSucceedCallback != null) {
			// The explicit string cast reads the node's text value through SimpleJSON's
			// conversion.
			string liveServer = (string)data["live_server"];
			mSucceedCallback(this, liveServer);
		}
	}

	protected override void OnFailure(APIError err)
	{}
}
