/*
 * Fetches battle areas from /battle/firstplaylist and parses them as QUEST areas into an
 * ImmutableBattleAreaListModel. Callers send the request with the inherited parameterless Send.
 */
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Models;
using SimpleJSON;
using System;

public class FirstPlayListAPI : AppAPI
{
	private Action<AppAPI, ImmutableBattleAreaListModel> mSucceedCallback;

	public FirstPlayListAPI(ImmutableSessionModel session) : base(session)
	{
		mPath = "/battle/firstplaylist";
	}

	public void RegisterCallback(Action<AppAPI, ImmutableBattleAreaListModel> succeedCallback, Action<AppAPI, APIError> failureCallback)
	{
		mSucceedCallback = succeedCallback;
		mFailureCallback = failureCallback;
	}

	protected override void OnSucceed(JSONNode node)
	{
		if (mSucceedCallback != null)
		{
			// The area type is fixed here in the code rather than read from the reply.
			ImmutableBattleAreaListModel obj = new ImmutableBattleAreaListModel(BattleAreaType.QUEST, node);
			mSucceedCallback(this, obj);
		}
	}

	protected override void OnFailure(APIError error)
	{
	}
}
