/*
 * Buys a card from the reverse coin shop. Send wraps one goods id and its count in a
 * single-element "card" array and posts it. OnSucceed turns the response into a purchase result
 * for the success callback.
 */
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Models;
using SimpleJSON;
using System;

/// <summary>
/// リバースコインショップにあるカードを購入するAPIです
/// </summary>
public class ReverseCoinShopBuyCardAPI : AppAPI
{
    /// <summary>
    /// Set only through RegisterCallback. It stays null if that is never called, and then OnSucceed
    /// builds nothing.
    /// </summary>
    private Action<AppAPI, ImmutableShopBuyResultModel> mSucceedCallback;

    public ReverseCoinShopBuyCardAPI(ImmutableSessionModel session)
        : base(session)
    {
        mPath = "/reversecoinshop/buycard";
        UseTransaction = true;
        mIgnoreAppVersionUpdate = true; // クライアント側DBの更新時に必要
    }

    public void RegisterCallback(Action<AppAPI, ImmutableShopBuyResultModel> succeedCallback, Action<AppAPI, APIError> failureCallback)
    {
        mSucceedCallback = succeedCallback;
        mFailureCallback = failureCallback;
    }

    /// <summary>
    /// カードを購入する
    /// </summary>
    /// <param name="goodsId">購入するカード商品のID.通常は、表示している商品リストの cardList.products[i].id になります。</param>
    /// <param name="count">購入する個数</param>
    public void Send(int goodsId, int count)
    {
        // The "card" field is a JSON array holding one object. For goodsId 7 and count 1 it
        // becomes [{"goods_id":7,"buy_count":1}]. Buying several goods in one request would mean
        // adding more JSONClass entries before the array is assigned.
        var arrCard = new JSONArray();
        var card = new JSONClass();
        card["goods_id"].AsInt = goodsId;
        card["buy_count"].AsInt = count;

        arrCard.Add(card);
        mRequestData["card"] = arrCard;

        base.Send();
    }

    protected override void OnSucceed(JSONNode node)
    {
        // レスポンスからショップ購入案内モデルを生成して返す
        if (mSucceedCallback != null)
        {
            // The whole response node goes into the model, the same purchase result type the
            // battle coin and evolution item purchases use.
            var model = new ImmutableShopBuyResultModel(node);
            mSucceedCallback(this, model);
        }
    }

    protected override void OnFailure(APIError error)
    {
    }
}
