/*
 * Evolves a base card into a chosen evolution card at /cardbox/evolution, using material cards
 * named by their unique ids. The base card passed to Send is kept and later used twice: to build
 * the ImmutableEvolutionResultModel and as the callback's second argument.
 */
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Models;
using SimpleJSON;
using System;
using System.Collections.Generic;

public class CardBoxEvolutionAPI : AppAPI
{
	private Action<AppAPI, ImmutableCardModel, ImmutableEvolutionResultModel> mSucceedCallback;

	private ImmutableCardModel mCard;

	public CardBoxEvolutionAPI(ImmutableSessionModel session) : base(session)
	{
		mPath = "/cardbox/evolution";
	}

	public void Send(ImmutableCardModel card, string evolutionCardId, List<string> materialCardUqIds)
	{
		mCard = card;
		mRequestData["base_card_uqid"] = mCard.UqId;
		mRequestData["evolution_card_id"] = evolutionCardId;
		JSONArray uqIds = new JSONArray();
		// When the material list is null, material_card_uqid is still sent, as an empty array.
		if (materialCardUqIds != null)
		{
			materialCardUqIds.ForEach(delegate(string id)
			{
				uqIds.Add(id);
			});
		}
		mRequestData["material_card_uqid"] = uqIds;
		Send();
	}

	public void RegisterCallback(Action<AppAPI, ImmutableCardModel, ImmutableEvolutionResultModel> succeedCallback, Action<AppAPI, APIError> failureCallback)
	{
		mSucceedCallback = succeedCallback;
		mFailureCallback = failureCallback;
	}

	protected override void OnSucceed(JSONNode node)
	{
		if (mSucceedCallback != null)
		{
			// The model receives the card stored by the most recent Send, so sending again before
			// the reply arrives replaces that card.
			ImmutableEvolutionResultModel immutableEvolutionResultModel = new ImmutableEvolutionResultModel(mCard, node);
			mSucceedCallback(this, mCard, immutableEvolutionResultModel);
		}
	}

	protected override void OnFailure(APIError error)
	{
	}
}
