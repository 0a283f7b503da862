/*
 * Fetches one opponent's details from /pvpbattle/opponent, either by user_id with an NPC flag or
 * by user_uqid. The reply is returned as an ImmutablePvPBattleOpponentModel. Unlike the matching
 * requests, the model is built without first validating user_id.
 */
using System;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Main.Models;

public class PvPBattleOpponentAPI : AppAPI
{
	private Action<AppAPI, ImmutablePvPBattleOpponentModel> mSucceedCallback;
	
	public PvPBattleOpponentAPI(BraleZo.ReversiD.Models.ImmutableSessionModel session) : base(session)
	{
		mPath = "/pvpbattle/opponent";
		mIsMathingAPI = true;
	}

	public void RegisterCallback(Action<AppAPI, ImmutablePvPBattleOpponentModel> succeedCallback, Action<AppAPI, APIError> failureCallback)
	{
		mSucceedCallback = succeedCallback;
		mFailureCallback = failureCallback;
	}

	public void Send(string userId, bool isOpponentNPC)
	{
		mRequestData["user_id"] = userId;
		// Stored as a JSON boolean through AsBool.
		mRequestData["opponent_is_npc"].AsBool = isOpponentNPC;
		
		Send();
	}

	/// <summary>
	/// An alternative to Send that identifies the opponent by user_uqid and writes no NPC flag.
	/// </summary>
	public void SendWithUserUqId(string userUqId)
	{
		mRequestData["user_uqid"] = userUqId;

		Send();
	}

	protected override void OnSucceed(SimpleJSON.JSONNode node)
	{
		if (mSucceedCallback != null) {
			// The model is built from the reply directly, with no user_id check and no null
			// fallback.
			ImmutablePvPBattleOpponentModel model = new ImmutablePvPBattleOpponentModel(node);
			mSucceedCallback(this, model);
		}
	}

	protected override void OnFailure(APIError err)
	{}
}
