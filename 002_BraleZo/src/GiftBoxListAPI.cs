/*
 * Fetches one page of gifts from "/giftbox/list" and merges it into a caller-supplied
 * MutableGiftListModel, which the success callback then receives. GiftBoxHistoryListAPI inherits
 * this flow with a different path.
 */
using System;
using UnityEngine;
using SimpleJSON;

using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Main.Models;

//プレゼント一覧
public class GiftBoxListAPI : AppAPI
{
    private MutableGiftListModel mCurrentList;
    private Action<AppAPI, MutableGiftListModel> mSucceedCallback;

    public GiftBoxListAPI(ImmutableSessionModel session,
                                        MutableGiftListModel currentList) : base(session)
    {
        mPath = "/giftbox/list";
        // The same list object is updated in place on every success, so the reference the caller
        // passed in sees each new page.
        mCurrentList = currentList;
    }

    public void RegisterCallback(Action<AppAPI, MutableGiftListModel> succeedCallback, Action<AppAPI, APIError> failureCallback)
    {
        mSucceedCallback = succeedCallback;
        mFailureCallback = failureCallback;
    }

    /// <summary>
    /// For example, Send(20, 10) sends range_from 20 and count 10.
    /// </summary>
    public void Send(int rangeFrom, int count)
    {
        mRequestData["range_from"].AsInt = rangeFrom;
        mRequestData["count"].AsInt = count;
        Send();
    }

    protected override void OnSucceed(JSONNode node)
    {
        mCurrentList.Update(node);

        // 成功
        if (mSucceedCallback != null)
        {
            mSucceedCallback(this, mCurrentList);
        }
    }

    protected override void OnFailure(APIError error)
    {
        
    }
}
