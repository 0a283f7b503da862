/*
 * Reports the progress of a battle attempt to /battle/progress and returns the reply as an
 * ImmutableBattleProgressModel. Send turns the counters, the KPI figures from BattleKPIDTO and the
 * outcome into request fields, then calls the inherited Send.
 */
using BraleZo.ReversiD.Battles.Models;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Models;
using SimpleJSON;
using System;

public class BattleProgressAPI : AppAPI
{
	private Action<AppAPI, ImmutableBattleProgressModel> mSucceedCallback;

	public BattleProgressAPI(ImmutableSessionModel session) : base(session)
	{
		mPath = "/battle/progress";
		// Set in the constructor, so every progress report from this instance carries this
		// inherited flag.
		mIgnoreAppVersionUpdate = true;
	}

	public void RegisterCallback(Action<AppAPI, ImmutableBattleProgressModel> succeedCallback, Action<AppAPI, APIError> failureCallback)
	{
		mSucceedCallback = succeedCallback;
		mFailureCallback = failureCallback;
	}

	public void Send(string battleNo, int battleId, int tryCount, BattleResult result, int hpRemain, int enemyHpRemain, int turn, BattleKPIDTO dto, int reversalCount)
	{
		// A null dto is replaced by one built from null, so the KPI fields below are read from an
		// object in every case.
		dto = (dto ?? new BattleKPIDTO(null));
		mRequestData["battle_no"] = battleNo;
		mRequestData["battle_id"] = battleId.ToString();
		mRequestData["try_count"] = tryCount.ToString();
		mRequestData["hp_remain"] = hpRemain.ToString();
		mRequestData["enemy_hp_remain"] = enemyHpRemain.ToString();
		mRequestData["turn"] = turn.ToString();
		mRequestData["hand_card_uqids"] = dto.UniqueIDs;
		mRequestData["base_damages"] = dto.PhysicsDamage;
		mRequestData["skill1_invoke_times"] = dto.SkillTimes;
		mRequestData["skill2_invoke_times"] = dto.ComboTimes;
		mRequestData["skill1_damages"] = dto.SkillDamage;
		mRequestData["skill2_damages"] = dto.ComboDamage;
		mRequestData["reversed_times"] = reversalCount.ToString();
		switch (result)
		{
		// WIN and CLEAR are both reported as clear, LOSE as lose and GIVEUP as abort. Any other
		// value leaves result unwritten by this call.
		case BattleResult.WIN:
		case BattleResult.CLEAR:
			mRequestData["result"] = "clear";
			break;
		case BattleResult.LOSE:
			mRequestData["result"] = "lose";
			break;
		case BattleResult.GIVEUP:
			mRequestData["result"] = "abort";
			break;
		}
		Send();
	}

	protected override void OnSucceed(JSONNode data)
	{
		if (mSucceedCallback != null)
		{
			ImmutableBattleProgressModel obj = new ImmutableBattleProgressModel(data);
			// Abort runs after the reply has been parsed and before the callback, and only when a
			// callback is registered.
			Abort();
			mSucceedCallback(this, obj);
		}
	}

	protected override void OnFailure(APIError error)
	{
	}
}
