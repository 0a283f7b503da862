/*
 * Fetches one deck by its number from /battle/deck and builds a CardDeckModel of type NORMAL from
 * the reply.
 */
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Models;
using SimpleJSON;
using System;

public class BattleDeckAPI : AppAPI
{
	private Action<AppAPI, CardDeckModel> mSucceedCallback;

	public BattleDeckAPI(ImmutableSessionModel session) : base(session)
	{
		mPath = "/battle/deck";
	}

	public void RegisterCallback(Action<AppAPI, CardDeckModel> succeedCallback, Action<AppAPI, APIError> failureCallback)
	{
		mSucceedCallback = succeedCallback;
		mFailureCallback = failureCallback;
	}

	public void Send(int deckNo)
	{
		// The deck number is sent as its decimal string.
		mRequestData["deck_no"] = deckNo.ToString();
		Send();
	}

	protected override void OnSucceed(JSONNode node)
	{
		if (mSucceedCallback != null)
		{
			// The card array in the reply is first wrapped in a CardBoxModel, and the deck model
			// then takes it together with the whole reply node.
			CardBoxModel cardbox = new CardBoxModel(node["card"].AsArray);
			CardDeckModel obj = new CardDeckModel(DeckType.NORMAL, node, cardbox);
			mSucceedCallback(this, obj);
		}
	}

	protected override void OnFailure(APIError error)
	{
	}
}
