/*
 * Fetches the battle coin shop's product list and hands it to the success callback as a card list
 * model. The model is tagged with ShopType.BATTLE_COIN. No request fields are added here, so a
 * call relies only on the session given to the constructor.
 */
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Models;
using SimpleJSON;
using System;

/// <summary>
/// バトルコインショップの商品リストを取得するAPIです
/// </summary>
public class BattleCoinShopCardListAPI : AppAPI
{
	private Action<AppAPI, ImmutableShopCardListModel> mSucceedCallback;

	public BattleCoinShopCardListAPI(ImmutableSessionModel session)
		: base(session)
    {
        mPath = "/battlecoinshop/cardlist";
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
            // The shop type is fixed at this point. This lets the same model class serve the
            // reverse coin shop list, which passes REVERSE_COIN instead.
            var model = new ImmutableShopCardListModel(ShopType.BATTLE_COIN, node);
            mSucceedCallback(this, model);
        }
    }

    protected override void OnFailure(APIError error)
    {
    }
}
