/*
 * Fetches quest data from /battle/quest into a QuestModel. There is no Send overload, so callers
 * register callbacks and then use the inherited Send.
 */
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Models;
using SimpleJSON;
using System;

public class QuestAPI : AppAPI
{
	private Action<AppAPI, QuestModel> mSucceedCallback;

	public QuestAPI(ImmutableSessionModel session) : base(session)
	{
		mPath = "/battle/quest";
	}

	public void RegisterCallback(Action<AppAPI, QuestModel> succeedCallback, Action<AppAPI, APIError> failureCallback)
	{
		mSucceedCallback = succeedCallback;
		mFailureCallback = failureCallback;
	}

	protected override void OnSucceed(JSONNode node)
	{
		if (mSucceedCallback != null)
		{
			// This step is skipped entirely when no success callback is set.
			QuestModel obj = new QuestModel(node);
			mSucceedCallback(this, obj);
		}
	}

	protected override void OnFailure(APIError error)
	{
	}
}
