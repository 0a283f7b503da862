/*
 * Loads one colosseum's details from /battle/colosseumdetail by its id and hands them back as a
 * BattleAreaModel.
 */
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Models;
using SimpleJSON;
using System;

public class ColosseumDetailAPI : AppAPI
{
	private Action<AppAPI, BattleAreaModel> mSucceedCallback;

	public ColosseumDetailAPI(ImmutableSessionModel session) : base(session)
	{
		mPath = "/battle/colosseumdetail";
	}

	public void RegisterCallback(Action<AppAPI, BattleAreaModel> succeedCallback, Action<AppAPI, APIError> failureCallback)
	{
		mSucceedCallback = succeedCallback;
		mFailureCallback = failureCallback;
	}

	public void Send(string colosseumId)
	{
		mRequestData["colosseum_id"] = colosseumId;
		Send();
	}

	protected override void OnSucceed(JSONNode node)
	{
		if (mSucceedCallback != null)
		{
			// The model is made through the static Create factory rather than a constructor, and
			// only when a success callback is registered.
			BattleAreaModel battleArea = BattleAreaModel.Create(node);
			mSucceedCallback(this, battleArea);
		}
	}

	protected override void OnFailure(APIError error)
	{
	}
}
