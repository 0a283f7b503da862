/*
 * Describes one timed sale of a shop item, with its own goods id and sale price, parsed from an
 * entry of the item's "sale" array. AbstractShopItemModel compares FromTime and ToTime with the
 * clock to decide whether the sale is open, and a zero goods_id leaves the other fields unset.
 */
using BraleZo.ReversiD.Models;
using SimpleJSON;

namespace BraleZo.ReversiD.Main.Models
{
	public class ImmutableShopSaleModel : AppModel
	{
		public ImmutableShopSaleModel (JSONNode node = null){
			if (node != null)
				Parse (node);
		}
		// ショップのセールèまé︖è∉️︖報を取得する
		public int GoodsId{ get;private set; }
		public int SalePrice{ get; private set; }
		public double FromTime { get; protected set; }
		public double ToTime { get; protected set; }

		private void Parse(JSONNode node) {
			GoodsId = ParseJSONValue<int>(node, "goods_id", 0);
			if (GoodsId == 0) {
				return;
			}
			SalePrice = ParseJSONValue<int>(node, "sale_price", 0);
			FromTime = ParseJSONValue<double>(node, "from_time", 0);
			ToTime = ParseJSONValue<double>(node, "to_time", -1);
		}
	}
}
