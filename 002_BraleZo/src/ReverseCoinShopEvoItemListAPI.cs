/*
 * Fetches the evolution items sold in the reverse coin shop and parses them into an item box list
 * model for the success handler. Handlers are set with RegisterCallback, and the reply is read in
 * the OnSucceed override.
 */
using System;
using SimpleJSON;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Main.Models;

public class ReverseCoinShopEvoItemListAPI : AppAPI
{
	private Action<AppAPI, MutableEvolutionItemBoxListModel> mSucceedCallback;

	public ReverseCoinShopEvoItemListAPI(ImmutableSessionModel session) : base(session)
	{
		mPath = "/reversecoinshop/evoitemlist";
		mAllowedPlainText = true;
	}

	public void RegisterCallback(Action<AppAPI, MutableEvolutionItemBoxListModel> succeedCallback, Action<AppAPI, APIError> failureCallback)
	{
		mSucceedCallback = succeedCallback;
		mFailureCallback = failureCallback;
	}

	protected override void OnSucceed(JSONNode node)
	{
		if (mSucceedCallback != null)
		{
			// Only the "evoitem" member of the reply reaches the model, unlike the event list
			// call, which parses the whole node.
			MutableEvolutionItemBoxListModel model = new MutableEvolutionItemBoxListModel(node["evoitem"]);
			mSucceedCallback(this, model);
		}
	}

	protected override void OnFailure(APIError error)
	{
	}
}
