/*
 * Claims a single gift through "/giftbox/receive" by its Id. On success, it combines the response
 * with that gift in an ImmutableReceiveGiftModel for the callback.
 */
using System;
using UnityEngine;
using SimpleJSON;

using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Main.Models;

//プレゼント受け取り
public class GiftBoxReceiveAPI : AppAPI
{
    private Action<AppAPI, ImmutableReceiveGiftModel> mSucceedCallback;

    /// <summary>
    /// Remembers the gift from Send so OnSucceed can pass it to the model; it stays null until Send
    /// runs.
    /// </summary>
    private IGift mTargetGift = null;

    public GiftBoxReceiveAPI(ImmutableSessionModel session) : base(session)
    {
        mPath = "/giftbox/receive";
    }

    public void RegisterCallback(Action<AppAPI, ImmutableReceiveGiftModel> succeedCallback, Action<AppAPI, APIError> failureCallback)
    {
        mSucceedCallback = succeedCallback;
        mFailureCallback = failureCallback;
    }

    public void Send(IGift gift)
    {
        mTargetGift = gift;
        // A null gift throws here, before any request is sent.
        mRequestData["gift_id"].AsInt = gift.Id;
        Send();
    }

    protected override void OnSucceed(JSONNode node)
    {
        // 成功
        if (mSucceedCallback != null)
        {
            ImmutableReceiveGiftModel receiveGift = new ImmutableReceiveGiftModel(node, mTargetGift);
            mSucceedCallback(this, receiveGift);
        }
    }

    protected override void OnFailure(APIError error)
    {
        
    }
}
