/*
 * Fetches the friend opponent list from /pvpbattle/friend through the inherited Send. The list
 * reaches the success callback as an ImmutablePvPBattleOpponentListModel. Every model built here
 * is marked as friends before delivery, whatever the reply says.
 */
using System;
using SimpleJSON;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Main.Models;

public class PvPBattleFriendAPI : AppAPI
{
	private Action<AppAPI, ImmutablePvPBattleOpponentListModel> mSucceedCallback;

	public PvPBattleFriendAPI(BraleZo.ReversiD.Models.ImmutableSessionModel session) : base(session)
	{
		mPath = "/pvpbattle/friend";
		mIsMathingAPI = true;
	}

	public void RegisterCallback(Action<AppAPI, ImmutablePvPBattleOpponentListModel> succeedCallback, Action<AppAPI, APIError> failureCallback)
	{
		mSucceedCallback = succeedCallback;
		mFailureCallback = failureCallback;
	}
	
	
	protected override void OnSucceed(SimpleJSON.JSONNode node)
	{
		if (mSucceedCallback != null) {
			ImmutablePvPBattleOpponentListModel model = new ImmutablePvPBattleOpponentListModel(node);

			// 現状友達リスト以外にはこのAPIは無いはずなので、強制的にisFriendを上書きする
			model.ChangeIsFriends(true);

			// The callback receives the model only after the friend flag has been overwritten.
			mSucceedCallback(this, model);
		}
	}

	protected override void OnFailure(APIError err)
	{}
}
