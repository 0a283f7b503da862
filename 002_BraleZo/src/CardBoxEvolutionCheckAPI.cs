/*
 * Asks /cardbox/evolutioncheck about one card and returns a MutableEvolutionCheckModel together
 * with the card that was passed to Send.
 */
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Models;
using SimpleJSON;
using System;

public class CardBoxEvolutionCheckAPI : AppAPI
{
	private Action<AppAPI, ImmutableCardModel, MutableEvolutionCheckModel> mSucceedCallback;

	private ImmutableCardModel mCard;

	public CardBoxEvolutionCheckAPI(ImmutableSessionModel session) : base(session)
	{
		mPath = "/cardbox/evolutioncheck";
	}

	public void Send(ImmutableCardModel card)
	{
		// Stored so the callback can pair the reply with its card, while the reply itself is
		// parsed without it. The card must not be null, because its UqId is read straight away.
		mCard = card;
		mRequestData["base_card_uqid"] = mCard.UqId;
		Send();
	}

	public void RegisterCallback(Action<AppAPI, ImmutableCardModel, MutableEvolutionCheckModel> succeedCallback, Action<AppAPI, APIError> failureCallback)
	{
		mSucceedCallback = succeedCallback;
		mFailureCallback = failureCallback;
	}

	protected override void OnSucceed(JSONNode node)
	{
		if (mSucceedCallback != null)
		{
			MutableEvolutionCheckModel obj = new MutableEvolutionCheckModel(node);
			mSucceedCallback(this, mCard, obj);
		}
	}

	protected override void OnFailure(APIError error)
	{
	}
}
