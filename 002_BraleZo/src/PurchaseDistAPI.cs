/*
 * Posts a product id and purchase receipt to /purchase/dist and reports success through a
 * registered callback. The callback receives an ImmutableBeforeAfterModel<int> read from the
 * reply's "vc" key, with 0 as the third argument.
 */
using System;
using BraleZo.ReversiD.Models;

public class PurchaseDistAPI : AppAPI
{
	private Action<AppAPI, BraleZo.ReversiD.Models.ImmutableBeforeAfterModel<int>> mSucceedCallback;

	public PurchaseDistAPI(BraleZo.ReversiD.Models.ImmutableSessionModel session) : base(session)
	{
		mPath = "/purchase/dist";
	}

	/// <summary>
	/// Call this before Send so that OnSucceed can find the callback. A later call replaces both
	/// callbacks.
	/// </summary>
	public void RegisterCallback(Action<AppAPI, BraleZo.ReversiD.Models.ImmutableBeforeAfterModel<int>> succeedCallback, Action<AppAPI, APIError> failureCallback)
	{
		mSucceedCallback = succeedCallback;
		mFailureCallback = failureCallback;
	}

	public void Send(string product_id, string receipt)
	{
		mRequestData["product_id"] = product_id;
		mRequestData["receipt"] = receipt;
		Send();
	}

	protected override void OnSucceed(SimpleJSON.JSONNode node)
	{
		if (mSucceedCallback != null) {
			// With no success callback registered, the reply is dropped without building a model.
			mSucceedCallback(this, new BraleZo.ReversiD.Models.ImmutableBeforeAfterModel<int>(node, "vc", 0));
		}
	}

	protected override void OnFailure(APIError err)
	{}
}
