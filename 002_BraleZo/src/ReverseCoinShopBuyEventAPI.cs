/*
 * Buys an event item from the reverse coin shop by sending a single event_goods_id field.
 * OnSucceed returns the response as an event purchase result model, a different type from the card
 * and item purchases.
 */
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Models;
using SimpleJSON;
using System;

/// <summary>
/// リバースコインショップにあるイベント商品を購入するAPIです
/// </summary>
public class ReverseCoinShopBuyEventAPI : AppAPI
{
    private Action<AppAPI, ImmutableReverseCoinShopBuyEventResultModel> mSucceedCallback;

    public ReverseCoinShopBuyEventAPI(ImmutableSessionModel session)
        : base(session)
    {
        mPath = "/reversecoinshop/buyevent";
        UseTransaction = true;
        mIgnoreAppVersionUpdate = true; // クライアント側DBの更新時に必要
    }

    public void RegisterCallback(Action<AppAPI, ImmutableReverseCoinShopBuyEventResultModel> succeedCallback, Action<AppAPI, APIError> failureCallback)
    {
        mSucceedCallback = succeedCallback;
        mFailureCallback = failureCallback;
    }

    /// <summary>
    /// イベント商品を購入する
    /// </summary>
    /// <param name="goodsId">購入するイベント商品のID</param>
    /// <param name="count">送信されません</param>
    public void Send(int goodsId, int count)
    {
        // Unlike the card and evolution item purchases, the id is a top-level field rather than
        // one object inside an array with a buy count.
        mRequestData["event_goods_id"].AsInt = goodsId;

        base.Send();
    }

    protected override void OnSucceed(JSONNode node)
    {
        // レスポンスからショップ購入案内モデルを生成して返す
        if (mSucceedCallback != null)
        {
            // Built from the whole response node only when a success callback was registered.
            var model = new ImmutableReverseCoinShopBuyEventResultModel(node);
            mSucceedCallback(this, model);
        }
    }

    protected override void OnFailure(APIError error)
    {
    }
}
