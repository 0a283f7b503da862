/*
 * Fetches card box bonuses from /cardbox/bonus into a MutableCardBoxBonusModel. The class is built
 * without a session, and it has no Send overload, so callers use the inherited Send.
 */
using BraleZo.ReversiD.Models;
using SimpleJSON;
using System;

public class CardBoxBonusAPI : AppAPI
{
	private Action<AppAPI, MutableCardBoxBonusModel> mSucceedCallback;

	public CardBoxBonusAPI()
	{
		mPath = "/cardbox/bonus";
		mAllowedPlainText = true;
	}

	public void RegisterCallback(Action<AppAPI, MutableCardBoxBonusModel> succeedCallback, Action<AppAPI, APIError> failureCallback)
	{
		mSucceedCallback = succeedCallback;
		mFailureCallback = failureCallback;
	}

	protected override void OnSucceed(JSONNode node)
	{
		if (mSucceedCallback != null)
		{
			MutableCardBoxBonusModel list = new MutableCardBoxBonusModel(node);
			mSucceedCallback(this, list);
		}
	}

	protected override void OnFailure(APIError error)
	{
	}
}
