/*
 * Sells some of one evolution item through "/evoitembox/sale", a call flagged as a transaction,
 * and passes the parsed sale result model to the success callback. Send puts the item in a
 * one-entry array under "evoitem" before sending.
 */
using System;
using SimpleJSON;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Main.Models;
namespace BraleZo.ReversiD
{
	public class EvolutionItemBoxSaleAPI : AppAPI
	{
		private System.Action<AppAPI, ImmutableEvolutioItemSaleResultModel> mSucceedCallback;
		public EvolutionItemBoxSaleAPI(ImmutableSessionModel session) : base(session)
		{
			mPath = "/evoitembox/sale";
			UseTransaction = true;
		}
		public void RegisterCallback(System.Action<AppAPI, ImmutableEvolutioItemSaleResultModel> succeedCallback, System.Action<AppAPI, APIError> failureCallback)
		{
			mSucceedCallback = succeedCallback;
			mFailureCallback = failureCallback;
		}
		public void Send(string itemId, int count)
		{
			// リクエストデータ生成
			JSONClass info = new JSONClass();
			info["evoitem_id"] = itemId;
			// The count goes out as a string, so 3 becomes "3".
			info["sale_count"] = count.ToString();
			JSONArray infoArray = new JSONArray();
			// The server gets a list of one entry, shaped like
			// {"evoitem":[{"evoitem_id":id,"sale_count":"3"}]}.
			infoArray.Add (info);
			mRequestData["evoitem"] = infoArray;
			Send();
		}
		protected override void OnSucceed(JSONNode node)
		{
			if (mSucceedCallback != null) {
				ImmutableEvolutioItemSaleResultModel model = new ImmutableEvolutioItemSaleResultModel(node);
				mSucceedCallback(this, model);
			}
		}
		protected override void OnFailure(APIError error)
		{
		}
	}
}
