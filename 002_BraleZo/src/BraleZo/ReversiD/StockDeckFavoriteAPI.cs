/*
 * Sets or clears a stored deck's favorite flag through "/stockdeck/favorite". On success it
 * updates the local deck model, builds a StockDeckStatusModel from the "stock_deck" part of the
 * response, and passes both to the callback.
 */
using System;
using SimpleJSON;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Main.Models;
namespace BraleZo.ReversiD
{
	public class StockDeckFavoriteAPI : AppAPI
	{
		private StockDeckModel mStockDeck;
		private bool mNewFavorite;
		private System.Action<AppAPI, StockDeckModel, StockDeckStatusModel> mSucceedCallback;
		public StockDeckFavoriteAPI(ImmutableSessionModel session) : base(session)
		{
			mPath = "/stockdeck/favorite";
		}
		public void RegisterCallback(System.Action<AppAPI, StockDeckModel, StockDeckStatusModel> succeedCallback, System.Action<AppAPI, APIError> failureCallback)
		{
			mSucceedCallback = succeedCallback;
			mFailureCallback = failureCallback;
		}
		public void Send(StockDeckModel stockDeck, bool newFavorite)
		{
			mStockDeck = stockDeck;
			mNewFavorite = newFavorite;
			// リクエストデータ生成
			mRequestData["deck_id"].AsInt = mStockDeck.Id;
			mRequestData["favorite"].AsBool = mNewFavorite;
			Send();
		}
		protected override void OnSucceed(JSONNode node)
		{
			// The flag is applied locally only in OnSucceed, so after a failed request the model
			// keeps its previous favorite value.
			mStockDeck.ChangeFavorite(mNewFavorite);
			StockDeckStatusModel status = new StockDeckStatusModel(node["stock_deck"]);
			// 成功コールバック呼び出し
			if (mSucceedCallback != null) {
				mSucceedCallback(this, mStockDeck, status);
			}
		}
		protected override void OnFailure(APIError error)
		{
		}
	}
}
