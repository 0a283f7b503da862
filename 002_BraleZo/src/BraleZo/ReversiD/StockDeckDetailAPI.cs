/*
 * Loads a stored deck's details from "/stockdeck/detail" into the StockDeckModel passed to Send.
 * The model is filled in place and then handed to the success callback.
 */
using System;
using SimpleJSON;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Main.Models;
namespace BraleZo.ReversiD
{
	public class StockDeckDetailAPI : AppAPI
	{
		private StockDeckModel mStockDeck;
		private System.Action<AppAPI, StockDeckModel> mSucceedCallback;
		public StockDeckDetailAPI(ImmutableSessionModel session) : base(session)
		{
			mPath = "/stockdeck/detail";
		}
		public void RegisterCallback(System.Action<AppAPI, StockDeckModel> succeedCallback, System.Action<AppAPI, APIError> failureCallback)
		{
			mSucceedCallback = succeedCallback;
			mFailureCallback = failureCallback;
		}
		public void Send(StockDeckModel stockDeck)
		{
			mStockDeck = stockDeck;
			// リクエストデータ生成
			mRequestData["deck_id"].AsInt = mStockDeck.Id;
			Send();
		}
		protected override void OnSucceed(JSONNode node)
		{
			// This changes the caller's model object itself, so anything else holding the same
			// reference sees the parsed details.
			mStockDeck.ParseDetail(node);
			// 成功コールバック呼び出し
			if (mSucceedCallback != null) {
				mSucceedCallback(this, mStockDeck);
			}
		}
		protected override void OnFailure(APIError error)
		{
		}
	}
}
