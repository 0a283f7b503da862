/*
 * Fetches "/member/vcbalance" and passes two counts, paid then free, to the success callback as
 * ints.
 */
using System;
using UnityEngine;
using SimpleJSON;

using BraleZo.ReversiD.Models;

//残高取得API
public class VCBalanceAPI : AppAPI
{
    private Action<AppAPI, int, int> mSucceedCallback;          // コールバック

    public VCBalanceAPI(ImmutableSessionModel session) : base(session)
    {
        mPath = "/member/vcbalance";
    }

    public void RegisterCallback(Action<AppAPI, int, int> succeedCallback, Action<AppAPI, APIError> failureCallback)
    {
        mSucceedCallback = succeedCallback;
        mFailureCallback = failureCallback;
    }

    protected override void OnSucceed(JSONNode node)
    {
        if (mSucceedCallback != null)
        {
            // A key that reads as null falls back to 0, so a response with only vc_count_free set
            // to 120 yields paid 0 and free 120.
            int paidVC = (node["vc_count_paid"] != null) ? node["vc_count_paid"].AsInt : 0;
            int freeVC = (node["vc_count_free"] != null) ? node["vc_count_free"].AsInt : 0;
            mSucceedCallback(this, paidVC, freeVC);
        }
    }

    protected override void OnFailure(APIError error)
    {
        
    }
}
