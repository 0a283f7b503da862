/*
 * Fetches the reverse coin shop's product list and hands it to the success callback as a card list
 * model. The model is tagged with ShopType.REVERSE_COIN. No request fields are added before
 * sending.
 */
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Models;
using SimpleJSON;
using System;
using BraleZo.ReversiD.Common;

/// <summary>
/// リバースコインショップの商品リストを取得するAPIです
/// </summary>
public class ReverseCoinShopCardListAPI : AppAPI
{
    private Action<AppAPI, ImmutableShopCardListModel> mSucceedCallback;

    public ReverseCoinShopCardListAPI(ImmutableSessionModel session)
        : base(session)
    {
        mPath = "/reversecoinshop/cardlist";
        mAllowedPlainText = true;
    }

    public void RegisterCallback(Action<AppAPI, ImmutableShopCardListModel> succeedCallback, Action<AppAPI, APIError> failureCallback)
    {
        mSucceedCallback = succeedCallback;
        mFailureCallback = failureCallback;
    }

    protected override void OnSucceed(JSONNode node)
    {
        // レスポンスからショップモデルを生成して返す
        if (mSucceedCallback != null)
        {
            // The shop type is fixed here. This lets one model class serve both this list and the
            // battle coin list, which passes BATTLE_COIN instead.
            var model = new ImmutableShopCardListModel(ShopType.REVERSE_COIN, node);
            mSucceedCallback(this, model);
        }
    }

    protected override void OnFailure(APIError error)
    {
    }
}
