/*
 * Requests the details of one card from /cardbox/detail and combines the reply with the card
 * object the caller passed in to build a CardDetailModel.
 */
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Models;
using SimpleJSON;
using System;

public class CardBoxDetailAPI : AppAPI
{
	private Action<AppAPI, CardDetailModel> mSucceedCallback;

	private MutableCardModel mCard;

	public CardBoxDetailAPI(ImmutableSessionModel session) : base(session)
	{
		mPath = "/cardbox/detail";
	}

	public void Send(MutableCardModel card)
	{
		// The card is held until the reply arrives. It must not be null, because its UqId is read
		// straight away.
		mCard = card;
		mRequestData["card_uqid"] = mCard.UqId;
		Send();
	}

	public void RegisterCallback(Action<AppAPI, CardDetailModel> succeedCallback, Action<AppAPI, APIError> failureCallback)
	{
		mSucceedCallback = succeedCallback;
		mFailureCallback = failureCallback;
	}

	protected override void OnSucceed(JSONNode node)
	{
		if (mSucceedCallback != null)
		{
			CardDetailModel obj = new CardDetailModel(node, mCard);
			mSucceedCallback(this, obj);
		}
	}

	protected override void OnFailure(APIError error)
	{
	}
}
