/*
 * Starts a battle on a stage through /battle/start and returns an ImmutableBattleStartModel. The
 * request carries the deck, the HP and attack totals, an optional helper, any bonuses and the
 * asset timestamp.
 */
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Models;
using SimpleJSON;
using System;
using System.Collections.Generic;

public class BattleStartAPI : AppAPI
{
	private Action<AppAPI, ImmutableBattleStartModel> mSucceedCallback;

	public BattleStartAPI(ImmutableSessionModel session) : base(session)
	{
		mPath = "/battle/start";
		// Turns on the inherited transaction handling for every start request this instance sends.
		UseTransaction = true;
	}

	public void RegisterCallback(Action<AppAPI, ImmutableBattleStartModel> succeedCallback, Action<AppAPI, APIError> failureCallback)
	{
		mSucceedCallback = succeedCallback;
		mFailureCallback = failureCallback;
	}

	public void Send(string stageId, string helperToken, int deckNo, int totalHP, int totalAttack, List<IBonus> bonusList, double asset_last_modified)
	{
		mRequestData["stage_id"] = stageId;
		// A null token leaves helper_token out of the request entirely.
		if (helperToken != null)
		{
			mRequestData["helper_token"] = helperToken;
		}
		mRequestData["deck_no"] = deckNo.ToString();
		mRequestData["total_hp"].AsInt = totalHP;
		mRequestData["total_attack"].AsInt = totalAttack;
		// The bonus array is added only when at least one bonus is given. Each entry is the bonus
		// Id as a string, so Ids 3 and 7 are sent as ["3","7"].
		if (bonusList != null && bonusList.Count > 0)
		{
			JSONArray requestBonus = new JSONArray();
			bonusList.ForEach(delegate(IBonus bonus)
			{
				requestBonus.Add(bonus.Id.ToString());
			});
			mRequestData["bonus"] = requestBonus;
		}
		mRequestData["asset_last_modified"].AsDouble = asset_last_modified;
		Send();
	}

	protected override void OnSucceed(JSONNode node)
	{
		if (mSucceedCallback != null)
		{
			ImmutableBattleStartModel obj = new ImmutableBattleStartModel(node);
			mSucceedCallback(this, obj);
		}
	}

	protected override void OnFailure(APIError error)
	{
	}
}
