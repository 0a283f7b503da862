/*
 * Fetches data from /battle/vscpu and passes it to the success callback as a VsCpuModel. The
 * request is sent with the inherited parameterless Send.
 */
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Models;
using SimpleJSON;
using System;

public class VsCpuAPI : AppAPI
{
	private Action<AppAPI, VsCpuModel> mSucceedCallback;

	public VsCpuAPI(ImmutableSessionModel session) : base(session)
	{
		mPath = "/battle/vscpu";
	}

	public void RegisterCallback(Action<AppAPI, VsCpuModel> succeedCallback, Action<AppAPI, APIError> failureCallback)
	{
		mSucceedCallback = succeedCallback;
		mFailureCallback = failureCallback;
	}

	protected override void OnSucceed(JSONNode node)
	{
		if (mSucceedCallback != null)
		{
			// The reply node is given to the model unchanged.
			VsCpuModel obj = new VsCpuModel(node);
			mSucceedCallback(this, obj);
		}
	}

	protected override void OnFailure(APIError error)
	{
	}
}
