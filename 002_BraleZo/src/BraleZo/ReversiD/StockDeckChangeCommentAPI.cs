/*
 * Changes a stored deck's comment through "/stockdeck/changecomment". Send keeps the deck and the
 * new comment. The comment is written into the local StockDeckModel only after the server reports
 * success, and that same model is then passed to the callback.
 */
using System;
using SimpleJSON;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Main.Models;
namespace BraleZo.ReversiD
{
	public class StockDeckChangeCommentAPI : AppAPI
	{
		private StockDeckModel mStockDeck;
		private string mNewComment;
		private System.Action<AppAPI, StockDeckModel> mSucceedCallback;
		public StockDeckChangeCommentAPI(ImmutableSessionModel session) : base(session)
		{
			mPath = "/stockdeck/changecomment";
		}
		public void RegisterCallback(System.Action<AppAPI, StockDeckModel> succeedCallback, System.Action<AppAPI, APIError> failureCallback)
		{
			mSucceedCallback = succeedCallback;
			mFailureCallback = failureCallback;
		}
		public void Send(StockDeckModel stockDeck, string newComment)
		{
			mStockDeck = stockDeck;
			mNewComment = newComment;
			// リクエストデータ生成
			mRequestData["deck_id"].AsInt = mStockDeck.Id;
			mRequestData["comment"] = mNewComment;
			Send();
		}
		protected override void OnSucceed(JSONNode node)
		{
			// This runs before the callback check, so the local deck is updated even when no
			// success callback is registered.
			mStockDeck.ChangeComment(mNewComment);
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
