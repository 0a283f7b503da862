/*
 * Sends a monthly amount to the setconsumedyen endpoint. The reply comes back as a
 * MutablePurchaseAgeRangeModel, the same model type PurchaseLimitAPI builds from its reply.
 */
using System;
using SimpleJSON;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Main.Models;

public class PurchaseSetConsumedYenAPI : AppAPI
{
	private Action<AppAPI, MutablePurchaseAgeRangeModel> mSucceedCallback;

	public PurchaseSetConsumedYenAPI(BraleZo.ReversiD.Models.ImmutableSessionModel session) : base(session)
	{
		mPath = "/purchase//setconsumedyen";
	}

	public void RegisterCallback(Action<AppAPI, MutablePurchaseAgeRangeModel> succeedCallback, Action<AppAPI, APIError> failureCallback)
	{
		mSucceedCallback = succeedCallback;
		mFailureCallback = failureCallback;
	}

	public void Send(int monthlyAmount)
	{
		// Stored as a JSON integer through AsInt. The value is sent as given, with no range check
		// here.
		mRequestData["monthly_amount"].AsInt = monthlyAmount;
		Send();
	}

	protected override void OnSucceed(JSONNode node)
	{
		if (mSucceedCallback != null) {
			// The full reply node is handed to the model, as in PurchaseLimitAPI.
			MutablePurchaseAgeRangeModel model = new MutablePurchaseAgeRangeModel(node);
			mSucceedCallback(this, model);
		}
	}

	protected override void OnFailure(APIError err)
	{}
}
