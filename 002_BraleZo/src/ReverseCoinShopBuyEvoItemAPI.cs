/*
 * Buys an evolution item from the reverse coin shop. It uses the same one-entry array shape as the
 * card purchase, under its own key. OnSucceed returns the response as a shop purchase result
 * model.
 */
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Main.Models;
using System;
using SimpleJSON;

/// <summary>
/// リバースコインショップにある進化アイテムを購入するAPIです
/// </summary>
public class ReverseCoinShopBuyEvoItemAPI : AppAPI
{
    private Action<AppAPI, ImmutableShopBuyResultModel> mSucceedCallback;

    public ReverseCoinShopBuyEvoItemAPI(ImmutableSessionModel session)
        : base(session)
    {
        mPath = "/reversecoinshop/buyevoitem";
        UseTransaction = true;
        mIgnoreAppVersionUpdate = true; // クライアント側DBの更新時に必要
    }

    public void RegisterCallback(Action<AppAPI, ImmutableShopBuyResultModel> succeedCallback, Action<AppAPI, APIError> failureCallback)
    {
        mSucceedCallback = succeedCallback;
        mFailureCallback = failureCallback;
    }

    /// <summary>
    /// 進化アイテムを購入する
    /// </summary>
    /// <param name="goodsId">購入する進化アイテム商品のID.</param>
    /// <param name="count">購入する個数</param>
    public void Send(int goodsId, int count)
    {
        // The request shape matches the card purchase but sits under the "evoitem" key. For
        // example, goodsId 5 and count 2 give evoitem: [{"goods_id":5,"buy_count":2}].
        var arrCard = new JSONArray();
        var card = new JSONClass();
        card["goods_id"].AsInt = goodsId;
        card["buy_count"].AsInt = count;

        arrCard.Add(card);
        mRequestData["evoitem"] = arrCard;

        base.Send();
    }

    protected override void OnSucceed(JSONNode node)
    {
        // レスポンスからショップ購入案内モデルを生成して返す
        if (mSucceedCallback != null)
        {
            // This is the same result model the card purchases produce, so callers can share one
            // handler for both.
            var model = new ImmutableShopBuyResultModel(node);
            mSucceedCallback(this, model);
        }
    }

    protected override void OnFailure(APIError error)
    {
    }
}
