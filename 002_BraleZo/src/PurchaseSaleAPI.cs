/*
 * Fetches the sale list from /purchase/sale. This class has no Send overload, so callers register
 * callbacks and then use the inherited Send. The success handler reads the reply's "sale" array
 * into an ImmutablePurchaseSaleListModel.
 */
using System;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Main.Models;

public class PurchaseSaleAPI : AppAPI
{
	private Action<AppAPI, ImmutablePurchaseSaleListModel> mSucceedCallback;

	public PurchaseSaleAPI(BraleZo.ReversiD.Models.ImmutableSessionModel session) : base(session)
	{
		mPath = "/purchase/sale";
		// An inherited flag that this endpoint turns on; its effect is handled by AppAPI.
		mAllowedPlainText = true;
	}

	public void RegisterCallback(Action<AppAPI, ImmutablePurchaseSaleListModel> succeedCallback, Action<AppAPI, APIError> failureCallback)
	{
		mSucceedCallback = succeedCallback;
		mFailureCallback = failureCallback;
	}

	protected override void OnSucceed(SimpleJSON.JSONNode node)
	{
		if (mSucceedCallback != null) {
			// Only the "sale" array is passed to the model, so other top-level keys in the reply
			// do not reach the callback.
			ImmutablePurchaseSaleListModel model = new ImmutablePurchaseSaleListModel(node["sale"].AsArray);
			mSucceedCallback(this, model);
		}
	}

	protected override void OnFailure(APIError err)
	{}
}
