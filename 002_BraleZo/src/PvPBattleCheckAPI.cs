/*
 * Checks a battle by number at /pvpbattle/check. Send stores the number in BattleNo and posts it.
 * On success, the stored number and the reply together build an ImmutablePvPBattleCheckModel.
 */
using System;
using SimpleJSON;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Main.Models;

public class PvPBattleCheckAPI : AppAPI
{
	private Action<AppAPI, ImmutablePvPBattleCheckModel> mSucceedCallback;
	/// <summary>
	/// Holds the number from the latest Send on this instance. OnSucceed reads it, so the model
	/// receives whatever number was sent last.
	/// </summary>
	public string BattleNo{ get; private set; }

	public PvPBattleCheckAPI(BraleZo.ReversiD.Models.ImmutableSessionModel session) : base(session)
	{
		mPath = "/pvpbattle/check";
	}

	public void RegisterCallback(Action<AppAPI, ImmutablePvPBattleCheckModel> succeedCallback, Action<AppAPI, APIError> failureCallback)
	{
		mSucceedCallback = succeedCallback;
		mFailureCallback = failureCallback;
	}

	public void Send(string pvpBattleNo)
	{
		BattleNo = pvpBattleNo;
		mRequestData["pvp_battle_no"] = BattleNo;
		Send();
	}

	protected override void OnSucceed(JSONNode node)
	{
		if (mSucceedCallback != null) {
			// The battle number comes from BattleNo rather than from the reply node.
			var ret = new ImmutablePvPBattleCheckModel(BattleNo, node);
			mSucceedCallback(this, ret);
		}
	}

	protected override void OnFailure(APIError err)
	{}
}
