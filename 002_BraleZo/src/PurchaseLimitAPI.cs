/*
 * Posts an optional age range to /purchase/limit and returns the reply to the success callback as
 * a MutablePurchaseAgeRangeModel. Send writes age_range when the zone qualifies, then calls the
 * inherited parameterless Send.
 */
using System;
using SimpleJSON;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Main.Models;

public class PurchaseLimitAPI : AppAPI
{
	private Action<AppAPI, MutablePurchaseAgeRangeModel> mSucceedCallback;

	public PurchaseLimitAPI(BraleZo.ReversiD.Models.ImmutableSessionModel session) : base(session)
	{
		mPath = "/purchase/limit";
	}

	public void RegisterCallback(Action<AppAPI, MutablePurchaseAgeRangeModel> succeedCallback, Action<AppAPI, APIError> failureCallback)
	{
		mSucceedCallback = succeedCallback;
		mFailureCallback = failureCallback;
	}

	public void Send(PurchaseAgeZone ageZone)
	{
		// Only RANGE_1, RANGE_2 and RANGE_3 write age_range, as the enum's integer value. Any
		// other zone writes nothing, and the request is still sent.
		switch (ageZone) {
		case PurchaseAgeZone.RANGE_1:
		case PurchaseAgeZone.RANGE_2:
		case PurchaseAgeZone.RANGE_3:
			mRequestData["age_range"].AsInt = (int)ageZone;
			break;
		default:
			break;
		}

		Send();
	}

	protected override void OnSucceed(JSONNode node)
	{
		if (mSucceedCallback != null) {
			// The whole reply node goes to the model, not a sub-key.
			MutablePurchaseAgeRangeModel model = new MutablePurchaseAgeRangeModel(node);
			mSucceedCallback(this, model);
		}
	}

	protected override void OnFailure(APIError err)
	{}
}
