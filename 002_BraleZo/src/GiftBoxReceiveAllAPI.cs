/*
 * Claims gifts in bulk through "/giftbox/receiveall" and reports the result as an
 * ImmutableReceiveGiftModel with no single gift attached.
 */
using System;
using UnityEngine;
using SimpleJSON;

using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Main.Models;

//プレゼント一括受け取り
public class GiftBoxReceiveAllAPI : AppAPI
{
    private Action<AppAPI, ImmutableReceiveGiftModel> mSucceedCallback;

    public GiftBoxReceiveAllAPI(ImmutableSessionModel session) : base(session)
    {
        mPath = "/giftbox/receiveall";
    }

    public void RegisterCallback(Action<AppAPI, ImmutableReceiveGiftModel> succeedCallback, Action<AppAPI, APIError> failureCallback)
    {
        mSucceedCallback = succeedCallback;
        mFailureCallback = failureCallback;
    }

    public void Send(string excludeType, int count)
    {
        // A null excludeType leaves the exclude key out of the request entirely, while count is
        // always sent.
        if (excludeType != null)
            mRequestData["exclude"] = excludeType;
        mRequestData["count"].AsInt = count;
        Send();
    }

    protected override void OnSucceed(JSONNode node)
    {
        // 成功
        if (mSucceedCallback != null)
        {
            // Passes null as the gift because this request covers many gifts, unlike
            // GiftBoxReceiveAPI, which passes the one it sent.
            ImmutableReceiveGiftModel receiveGift = new ImmutableReceiveGiftModel(node, null);
            mSucceedCallback(this, receiveGift);
        }
    }

    protected override void OnFailure(APIError error)
    {
        
    }
}
