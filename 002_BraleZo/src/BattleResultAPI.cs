/*
 * Records the final result of a battle at /battle/regist. Send accepts only CLEAR or LOSE, adds
 * the KPI data from BattleKPIDTO and calls the inherited Send. If the success callback throws, the
 * exception is passed on to the failure callback.
 */
using BraleZo.ReversiD.Battles.Models;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Models;
using SimpleJSON;
using System;

public class BattleResultAPI : AppAPI
{
	private Action<AppAPI, ImmutableBattleResultModel> mSucceedCallback;

	public BattleResultAPI(ImmutableSessionModel session) : base(session)
	{
		mPath = "/battle/regist";
		mIgnoreAppVersionUpdate = true;
	}

	public void RegisterCallback(Action<AppAPI, ImmutableBattleResultModel> succeedCallback, Action<AppAPI, APIError> failureCallback)
	{
		mSucceedCallback = succeedCallback;
		mFailureCallback = failureCallback;
	}

	public void Send(string battleNo, BattleResult result, BattleKPIDTO battleKPIDTO)
	{
		// This check runs before any request field is written, so a rejected result leaves the
		// request data untouched.
		if (result != BattleResult.CLEAR && result != BattleResult.LOSE)
		{
			throw new Exception("invalid parameter");
		}
		mRequestData["battle_no"] = battleNo;
		switch (result)
		{
		case BattleResult.CLEAR:
			mRequestData["result"] = "clear";
			break;
		case BattleResult.LOSE:
			mRequestData["result"] = "lose";
			break;
		}
		// The DTO writes its own fields into the request, so battleKPIDTO must not be null here.
		battleKPIDTO.InjectSpecialCellPlacedCount(mRequestData, battleKPIDTO);
		mRequestData["turn"].AsInt = battleKPIDTO.PlayerTurnCount;
		Send();
	}

	protected override void OnSucceed(JSONNode data)
	{
		if (mSucceedCallback != null)
		{
			ImmutableBattleResultModel obj = new ImmutableBattleResultModel(data);
			// Only the callback call is guarded, so an exception thrown while building the model
			// still escapes. If no failure callback is set, an exception from the success callback
			// is dropped.
			try
			{
				mSucceedCallback(this, obj);
			}
			catch (Exception ex)
			{
				if (mFailureCallback != null)
				{
					mFailureCallback(this, new APIError(APIStatus.UNREGISTER_ERROR, ex.ToString(), this));
				}
			}
		}
	}

	protected override void OnFailure(APIError error)
	{
	}
}
