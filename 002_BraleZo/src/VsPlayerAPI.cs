/*
 * Fetches data from /battle/vsplayer and passes it to the success callback as a VsPlayerModel. The
 * request is sent with the inherited parameterless Send.
 */
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Models;
using SimpleJSON;
using System;

public class VsPlayerAPI : AppAPI
{
	private Action<AppAPI, VsPlayerModel> mSucceedCallback;

	public VsPlayerAPI(ImmutableSessionModel session) : base(session)
	{
		mPath = "/battle/vsplayer";
	}

	public void RegisterCallback(Action<AppAPI, VsPlayerModel> succeedCallback, Action<AppAPI, APIError> failureCallback)
	{
		mSucceedCallback = succeedCallback;
		mFailureCallback = failureCallback;
	}

	protected override void OnSucceed(JSONNode node)
	{
		if (mSucceedCallback != null)
		{
			// The reply node is given to the model unchanged, and only when a callback exists.
			VsPlayerModel obj = new VsPlayerModel(node);
			mSucceedCallback(this, obj);
		}
	}

	protected override void OnFailure(APIError error)
	{
	}
}
