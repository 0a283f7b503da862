/*
 * Fetches the player's stamp sets and parses the whole reply into a stamp set model, which goes to
 * the success handler stored by RegisterCallback.
 */
using System;
using SimpleJSON;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Main.Models;

public class StampListAPI : AppAPI
{
	private Action<AppAPI, StampSetModel> mSucceedCallback;

	public StampListAPI(ImmutableSessionModel session) : base(session)
	{
		// Unlike the shop calls, mAllowedPlainText is not set, so it keeps the value it has from
		// the base class.
		mPath = "/stamp/list";
	}

	public void RegisterCallback(Action<AppAPI, StampSetModel> succeedCallback, Action<AppAPI, APIError> failureCallback)
	{
		mSucceedCallback = succeedCallback;
		mFailureCallback = failureCallback;
	}

	protected override void OnSucceed(JSONNode node)
	{
		if (mSucceedCallback != null)
		{
			StampSetModel model = new StampSetModel(node);
			mSucceedCallback(this, model);
		}
	}

	protected override void OnFailure(APIError error)
	{
	}
}
