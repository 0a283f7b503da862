/*
 * Sends a card power-up request. Send writes the base card uqid, the material card uqids, exp,
 * gold, two optional skill level-up rates and the hp and attack bonuses into mRequestData, then
 * calls the base Send. On success the response is wrapped in an ImmutablePowerUpResultModel for
 * the callback set by RegisterCallback. That callback is read when the response arrives, so if
 * none is registered by then the result is dropped.
 */
using System;
using System.Collections.Generic;
using SimpleJSON;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Main.Models;

public class CardBoxPowerUpAPI : AppAPI
{
	public CardBoxPowerUpAPI (ImmutableSessionModel session) : base (session)
	{
		mPath = "/cardbox/powerup";
	}
	
	public void Send (string baseUqId, List<ImmutableCardModel> materialCards, long gold, long exp, double primarySkillLevelUpRate, double secondaryLevelUpRate, int hpPlus, int atkPlus)
	{
		this.mBaseUqId = baseUqId;
		mRequestData ["base_card_uqid"] = mBaseUqId;
		
		JSONArray matCards = new JSONArray ();
		// A null list throws here before anything is sent; an empty list sends an empty array.
		foreach (ImmutableCardModel card in materialCards) {
			matCards.Add (card.UqId);
		}
		mRequestData ["material_card_uqid"] = matCards;
		
		mRequestData ["exp"].AsFloat = exp;
		mRequestData ["gold"].AsFloat = gold;
		// A negative rate leaves its key out of the request, while zero is still sent; for example
		// -1 omits "skill1_level_up_rate".
		if (primarySkillLevelUpRate >= 0) {
			mRequestData ["skill1_level_up_rate"].AsDouble = primarySkillLevelUpRate;
		}
		if (secondaryLevelUpRate >= 0) {
			mRequestData ["skill2_level_up_rate"].AsDouble = secondaryLevelUpRate;
		}
		mRequestData ["add_hp_plus"].AsInt = hpPlus;
		mRequestData ["add_attack_plus"].AsInt = atkPlus;
		
		Send ();
	}
	
	public void RegisterCallback (Action<AppAPI, ImmutablePowerUpResultModel> succeedCallback, Action<AppAPI, APIError> failureCallback)
	{
		this.mSucceedCallback = succeedCallback;
		this.mFailureCallback = failureCallback;
	}
	
	protected override void OnSucceed (JSONNode node)
	{
		if (mSucceedCallback != null) {
			ImmutablePowerUpResultModel result = new ImmutablePowerUpResultModel (node);
			mSucceedCallback (this, result);
		}
	}
	
	protected override void OnFailure (APIError error)
	{
		
	}
	
	private Action<AppAPI, ImmutablePowerUpResultModel> mSucceedCallback;
	private string mBaseUqId;
}
