/*
 * Loads the top info data and wraps the whole JSON reply in a top info model. That model is
 * passed, with this request, to the success handler stored by RegisterCallback.
 */
using System;
using SimpleJSON;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Main.Models;

public class TopInfoAPI : AppAPI
{
	private Action<AppAPI, MutableTopInfoModel> mSucceedCallback;

	public TopInfoAPI(ImmutableSessionModel session) : base(session)
	{
		mPath = "/top/info";
	}

	public void RegisterCallback(Action<AppAPI, MutableTopInfoModel> succeedCallback, Action<AppAPI, APIError> failureCallback)
	{
		mSucceedCallback = succeedCallback;
		mFailureCallback = failureCallback;
	}

	protected override void OnSucceed(JSONNode node)
	{
		// No model is built unless a success handler is registered.
		if (mSucceedCallback != null)
		{
			MutableTopInfoModel model = new MutableTopInfoModel(node);
			mSucceedCallback(this, model);
		}
	}

	protected override void OnFailure(APIError error)
	{
	}
}
