/*
 * Parses one shop response: the "sale" array feeds the purchase sale list, shop_status and
 * shop_status_message feed the status, and the whole node feeds the reverse coin item list.
 * Setters are protected so a subclass can replace the sale list.
 */
using SimpleJSON;
using BraleZo.ReversiD.Models;

namespace BraleZo.ReversiD.Main.Models
{
	public class ImmutableShopStatusModel : AppModel
	{
		public ImmutableShopStatusModel(JSONNode node) {
			Parse(node);
		}

		// 販売商品リスト
		public ImmutablePurchaseSaleListModel PurchaseSaleList { get; protected set; }
		// ステータス情報（ショップが開店しているか否か）
		public ImmutableStatusModel Status { get; protected set; }
		// リバーコイン商品リスト..
		public ImmutableVCItemListModel VCItemList { get; protected set; }

		// Parseメソッド
		private void Parse(JSONNode node) {
			var purchaceList = node ["sale"].AsArray;
			PurchaseSaleList = new ImmutablePurchaseSaleListModel (purchaceList);
			Status = new ImmutableStatusModel ("shop_status", "shop_status_message", node);
			VCItemList = new ImmutableVCItemListModel (node);
		}
	}
}
