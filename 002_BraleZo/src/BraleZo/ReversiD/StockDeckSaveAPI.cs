/*
 * Saves one of the player's decks as a stored deck through "/stockdeck/save", with a name, a
 * comment and a favorite flag. On success the callback gets the new deck id and a status model
 * built from "stock_deck".
 */
using System;
using SimpleJSON;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main.Models;
namespace BraleZo.ReversiD
{
	public class StockDeckSaveAPI : AppAPI
	{
		private System.Action<AppAPI, string, StockDeckStatusModel> mSucceedCallback;
		public StockDeckSaveAPI(ImmutableSessionModel session) : base(session)
		{
			mPath = "/stockdeck/save";
		}
		public void RegisterCallback(System.Action<AppAPI, string, StockDeckStatusModel> succeedCallback, System.Action<AppAPI, APIError> failureCallback)
		{
			mSucceedCallback = succeedCallback;
			mFailureCallback = failureCallback;
		}
		public void Send(DeckType deckType, int deckNo, string deckName, string comment, bool isFavorite)
		{
			// リクエスト生成
			//デフォルトは普通なのでバイパス用リクエスト
			if (deckType != DeckType.NORMAL) {
				// A NORMAL deck sends no deck_type, while other types send their enum name in
				// lower case, the same rule StockDeckLoadAPI follows.
				mRequestData ["deck_type"] = deckType.ToString().ToLower();
			}

			mRequestData["deck_no"].AsInt = deckNo;
			mRequestData["name"] = deckName;
			mRequestData["comment"] = comment;
			mRequestData["favorite"].AsBool = isFavorite;

			Send();
		}
		protected override void OnSucceed(JSONNode node)
		{
			if (mSucceedCallback != null) {
				StockDeckStatusModel status = new StockDeckStatusModel(node["stock_deck"]);
				// The id is read as the string value of "deck_id", even though the other stock
				// deck requests send deck_id as an integer.
				mSucceedCallback(this, node["deck_id"].Value, status);
			}
		}
		protected override void OnFailure(APIError error)
		{
		}
	}
}
