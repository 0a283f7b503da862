/*
 * Sends an age range to "/purchase/setagerange" and gives the registered callback a
 * MutablePurchaseAgeRangeModel built from the response.
 */
using System;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Models;
using SimpleJSON;
using UnityEngine;
using UnityEngine.Networking;

public class PurchaseSetAgeRangeAPI : AppAPI
{
    private Action<AppAPI, MutablePurchaseAgeRangeModel> mSucceedCallback;
    public PurchaseSetAgeRangeAPI( ImmutableSessionModel session ) : base ( session )
    {
        mPath = "/purchase/setagerange";
    }

    public void RegisterCallback(
        Action<AppAPI, MutablePurchaseAgeRangeModel> succeedCallback,
        Action<AppAPI, APIError> failureCallback)
    {
        mSucceedCallback = succeedCallback;
        mFailureCallback = failureCallback;
    }

    public void Send(int ageRange)
    {
        // Concatenating with string.Empty turns the int into its decimal text, so an age range of
        // 2 is stored as "2".
        mRequestData["age_range"] = ageRange + string.Empty;
        Send();
    }

    protected override void OnSucceed(JSONNode node)
    {
        if (mSucceedCallback != null)
        {
            var mutablePurchaseAgeRangeModel = new MutablePurchaseAgeRangeModel(node);
            mSucceedCallback(this, mutablePurchaseAgeRangeModel);
        }
    }

    protected override void OnFailure(APIError error)
    {
    }
}
