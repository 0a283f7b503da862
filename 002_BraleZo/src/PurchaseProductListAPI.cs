/*
 * Sets up a session request to /purchase/productlist. It stores a success callback that takes the
 * sender, a product list model and a purchase age range model. The failure callback is kept in the
 * inherited field.
 */
using System;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Utils;
using SimpleJSON;

public class PurchaseProductListAPI : AppAPI
{
    #region Constructor
	public PurchaseProductListAPI(ImmutableSessionModel session) : base(session) 
    {
		this.mPath = "/purchase/productlist";
	}
    #endregion

	System.Action<AppAPI, ImmutablePurchaseProductListModel, MutablePurchaseAgeRangeModel> mSucceedCallback;
	
	public void RegisterCallback(System.Action<AppAPI, ImmutablePurchaseProductListModel, MutablePurchaseAgeRangeModel> succeedCallback, System.Action<AppAPI, APIError> failureCallback)
	{
		this.mSucceedCallback = succeedCallback;
		this.mFailureCallback = failureCallback;		
	}
    
    protected override void OnSucceed(JSONNode node)
    {
		if (this.mSucceedCallback != null)
		{
		}
    }

    protected override void OnFailure(APIError error)
    {
    }
}
