/*
 * Fetches all stored decks from "/stockdeck/list", turns each entry of "stock_deck_list" into a
 * StockDeckModel, and hands the resulting list to the success callback.
 */
using System;
using SimpleJSON;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Main.Models;
using System.Collections.Generic;
namespace BraleZo.ReversiD
{
	public class StockDeckListAPI : AppAPI
	{
		private System.Action<AppAPI, List<StockDeckModel>> mSucceedCallback;
		public StockDeckListAPI(ImmutableSessionModel session) : base(session)
		{
			mPath = "/stockdeck/list";
		}
		public void RegisterCallback(System.Action<AppAPI, List<StockDeckModel>> succeedCallback, System.Action<AppAPI, APIError> failureCallback)
		{
			mSucceedCallback = succeedCallback;
			mFailureCallback = failureCallback;
		}
		protected override void OnSucceed(JSONNode node)
		{
			if (mSucceedCallback == null) {
				return;
			}
			JSONNode stockDeckList = node["stock_deck_list"];
			List <StockDeckModel>stockDeckModelList = new List<StockDeckModel>();
			// In this case the callback gets an empty list rather than null, so callers need not
			// check for null.
			if (stockDeckList == null) {
				// 保存されているデックが0個の場合
				mSucceedCallback(this, stockDeckModelList);
				return;
			}
			// The count is read once, and the list keeps the server's order; three entries become
			// models at indexes 0, 1 and 2.
			for (int i = 0, length = stockDeckList.Count; i < length; i++) {
				JSONNode deckInfoNode = stockDeckList[i];
				StockDeckModel model = new StockDeckModel(deckInfoNode);
				stockDeckModelList.Add(model);
			}
			mSucceedCallback(this, stockDeckModelList);
		}
		protected override void OnFailure(APIError error)
		{
		}
	}
}
