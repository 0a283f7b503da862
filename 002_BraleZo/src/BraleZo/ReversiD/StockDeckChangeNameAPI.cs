/*
 * Renames a stored deck through "/stockdeck/changename". The new name is applied to the local
 * StockDeckModel only after the server succeeds, and that same model object is passed to the
 * callback.
 */
using System;
using SimpleJSON;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Main.Models;
namespace BraleZo.ReversiD
{
	public class StockDeckChangeNameAPI : AppAPI
	{
		private StockDeckModel mStockDeck;
		/// <summary>
		/// Kept between Send and OnSucceed, because the name is not read from the response.
		/// </summary>
		private string mNewName;
		private System.Action<AppAPI, StockDeckModel> mSucceedCallback;
		public StockDeckChangeNameAPI(ImmutableSessionModel session) : base(session)
		{
			mPath = "/stockdeck/changename";
		}
		public void RegisterCallback(System.Action<AppAPI, StockDeckModel> succeedCallback, System.Action<AppAPI, APIError> failureCallback)
		{
			mSucceedCallback = succeedCallback;
			mFailureCallback = failureCallback;
		}
		public void Send(StockDeckModel stockDeck, string newName)
		{
			mStockDeck = stockDeck;
			mNewName = newName;
			// リクエストデータ生成
			mRequestData["deck_id"].AsInt = mStockDeck.Id;
			mRequestData["name"] = mNewName;
			Send();
		}
		protected override void OnSucceed(JSONNode node)
		{
			// This happens whether or not a success callback is registered.
			mStockDeck.ChangeDeckName(mNewName);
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
