/*
 * Deletes a stored deck through "/stockdeck/remove". The deck that was sent and a status model
 * built from the response's "stock_deck" part are passed to the success callback.
 */
using System;
using SimpleJSON;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Main.Models;
namespace BraleZo.ReversiD
{
	public class StockDeckRemoveAPI : AppAPI
	{
		private StockDeckModel mStockDeck;
		private System.Action<AppAPI, StockDeckModel, StockDeckStatusModel> mSucceedCallback;
		public StockDeckRemoveAPI(ImmutableSessionModel session) : base(session)
		{
			mPath = "/stockdeck/remove";
		}
		public void RegisterCallback(System.Action<AppAPI, StockDeckModel, StockDeckStatusModel> succeedCallback, System.Action<AppAPI, APIError> failureCallback)
		{
			mSucceedCallback = succeedCallback;
			mFailureCallback = failureCallback;
		}
		public void Send(StockDeckModel stockDeck)
		{
			// Kept only to hand back in OnSucceed. Unlike the rename and favorite calls, removal
			// does not change this model.
			mStockDeck = stockDeck;
			// リクエストデータ生成
			mRequestData["deck_id"].AsInt = mStockDeck.Id;
			Send();
		}
		protected override void OnSucceed(JSONNode node)
		{
			if (mSucceedCallback != null) {
				StockDeckStatusModel status = new StockDeckStatusModel(node["stock_deck"]);
				mSucceedCallback(this, mStockDeck, status);
			}
		}
		protected override void OnFailure(APIError error)
		{
		}
	}
}
