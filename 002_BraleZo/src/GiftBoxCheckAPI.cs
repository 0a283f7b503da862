/*
 * Calls "/giftbox/check" and signals success through a callback that carries no payload; the
 * response node is not read.
 */
using System;
using UnityEngine;
using SimpleJSON;

using BraleZo.ReversiD.Models;

//プレゼント確認
public class GiftBoxCheckAPI : AppAPI
{
    private Action<AppAPI> mSucceedCallback;

    public GiftBoxCheckAPI(ImmutableSessionModel session) : base(session)
    {
        mPath = "/giftbox/check";
    }

    /// <summary>
    /// The failure callback is stored in the base field mFailureCallback; this class's OnFailure
    /// does nothing with the error itself.
    /// </summary>
    public void RegisterCallback(Action<AppAPI> succeedCallback, Action<AppAPI, APIError> failureCallback)
    {
        mSucceedCallback = succeedCallback;
        mFailureCallback = failureCallback;
    }

    protected override void OnSucceed(JSONNode node)
    {
        // 成功
        if (mSucceedCallback != null)
        {
            mSucceedCallback(this);
        }
    }

    protected override void OnFailure(APIError error)
    {
        
    }
}
