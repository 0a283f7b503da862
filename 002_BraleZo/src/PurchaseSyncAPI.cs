/*
 * Sends a purchase record to /purchase/sync. Callers build the record with CreateRequestParams,
 * may check it with ValidateRequestParams, and pass it to Send, which copies its four fields into
 * the request. The reply becomes an ImmutablePurchaseSyncModel. The constructor turns on
 * UseTransaction and mIgnoreAppVersionUpdate for this endpoint.
 */
using System;
using SimpleJSON;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Main.Models;

public class PurchaseSyncAPI : AppAPI
{
	private Action<AppAPI, ImmutablePurchaseSyncModel> mSucceedCallback;

	public PurchaseSyncAPI(BraleZo.ReversiD.Models.ImmutableSessionModel session) : base(session)
	{
		mPath = "/purchase/sync";
		UseTransaction = true;
		mIgnoreAppVersionUpdate = true;
	}

	/// <summary>
	/// Builds the record that Send reads. product_id is stored as text, so 12 becomes "12"; amount
	/// and vc_count are stored as integers.
	/// </summary>
	static public JSONClass CreateRequestParams(int productId, string productName, int amountPrice, int vcCount)
	{
		JSONClass ret = new JSONClass();
		ret["product_id"] = productId.ToString();
		ret["product_name"] = productName;
		ret["amount"].AsInt = amountPrice;
		ret["vc_count"].AsInt = vcCount;

		return ret;
	}

	/// <summary>
	/// Fails only when the node is null or its product_id lookup compares equal to null. The other
	/// three fields are not checked.
	/// </summary>
	static public bool ValidateRequestParams(JSONNode node)
	{
		if (node == null) { return false; }
		if (node["product_id"] == null) { return false; }
		return true;
	}

	public void RegisterCallback(Action<AppAPI, ImmutablePurchaseSyncModel> succeedCallback, Action<AppAPI, APIError> failureCallback)
	{
		mSucceedCallback = succeedCallback;
		mFailureCallback = failureCallback;
	}

	public void Send(JSONNode json)
	{
		// product_id and product_name are copied as text and amount and vc_count as integers,
		// matching the layout CreateRequestParams produces.
		mRequestData["product_id"] = json["product_id"].Value;
		mRequestData["product_name"] = json["product_name"].Value;
		mRequestData["amount"].AsInt = json["amount"].AsInt;
		mRequestData["vc_count"].AsInt = json["vc_count"].AsInt;
		Send();
	}

	protected override void OnSucceed(JSONNode node)
	{
		if (mSucceedCallback != null) {
			ImmutablePurchaseSyncModel model = new ImmutablePurchaseSyncModel(node);
			mSucceedCallback(this, model);
		}
	}

	protected override void OnFailure(APIError err)
	{}
}
