/*
 * Fetches the details of one match from /bwmatch/info by its id and passes them to the registered
 * callback as a BWMatchInfoModel.
 */
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Models;
using SimpleJSON;
using System;

public class BWMatchInfoAPI : AppAPI
{
	private Action<AppAPI, BWMatchInfoModel> mSucceedCallback;

	public BWMatchInfoAPI(ImmutableSessionModel session) : base(session)
	{
		mPath = "/bwmatch/info";
	}

	public void RegisterCallback(Action<AppAPI, BWMatchInfoModel> succeedCallback, Action<AppAPI, APIError> failureCallback)
	{
		mSucceedCallback = succeedCallback;
		mFailureCallback = failureCallback;
	}

	public void Send(string bwmatchid)
	{
		mRequestData["bwmatch_id"] = bwmatchid;
		Send();
	}

	protected override void OnSucceed(JSONNode node)
	{
		// If no success callback is registered, the reply is never parsed into a model.
		if (mSucceedCallback != null)
		{
			BWMatchInfoModel obj = new BWMatchInfoModel(node);
			mSucceedCallback(this, obj);
		}
	}

	protected override void OnFailure(APIError error)
	{
	}
}
