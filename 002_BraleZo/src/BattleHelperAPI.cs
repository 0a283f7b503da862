/*
 * Fetches the helper list from /battle/helper into an ImmutableBattleHelperListModel. The class
 * has no Send overload, so callers register callbacks and then use the inherited parameterless
 * Send.
 */
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Models;
using SimpleJSON;
using System;

public class BattleHelperAPI : AppAPI
{
	private Action<AppAPI, ImmutableBattleHelperListModel> mSucceedCallback;

	public BattleHelperAPI(ImmutableSessionModel session) : base(session)
	{
		mPath = "/battle/helper";
	}

	public void RegisterCallback(Action<AppAPI, ImmutableBattleHelperListModel> succeedCallback, Action<AppAPI, APIError> failureCallback)
	{
		mSucceedCallback = succeedCallback;
		mFailureCallback = failureCallback;
	}

	protected override void OnSucceed(JSONNode node)
	{
		if (mSucceedCallback != null)
		{
			// The model is built only when a success callback is registered.
			ImmutableBattleHelperListModel obj = new ImmutableBattleHelperListModel(node);
			mSucceedCallback(this, obj);
		}
	}

	protected override void OnFailure(APIError error)
	{
	}
}
