/*
 * Fetches the reverse coin shop event list and turns the whole JSON reply into a purchasable event
 * list model. RegisterCallback stores both handlers before the call. The OnSucceed override then
 * builds the model and passes it, with this request, to the stored success handler.
 */
using System;
using SimpleJSON;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Main.Models;

public class ReverseCoinShopEventListAPI : AppAPI
{
	private Action<AppAPI, MutablePurchasableEventListModel> mSucceedCallback;

	public ReverseCoinShopEventListAPI(ImmutableSessionModel session) : base(session)
	{
		mPath = "/reversecoinshop/eventlist";
		mAllowedPlainText = true;
	}

	public void RegisterCallback(Action<AppAPI, MutablePurchasableEventListModel> succeedCallback, Action<AppAPI, APIError> failureCallback)
	{
		mSucceedCallback = succeedCallback;
		mFailureCallback = failureCallback;
	}

	protected override void OnSucceed(JSONNode node)
	{
		// With no success handler registered, the reply is dropped and no model is built.
		if (mSucceedCallback != null)
		{
			MutablePurchasableEventListModel model = new MutablePurchasableEventListModel(node);
			mSucceedCallback(this, model);
		}
	}

	/// <summary>
	/// Nothing extra happens here on failure, and the stored failure handler is not touched by this
	/// override.
	/// </summary>
	protected override void OnFailure(APIError error)
	{
	}
}
