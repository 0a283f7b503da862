/*
 * Holds one timed sale of a shop item: the goods id and price that the item's Current properties
 * report while this sale is the cached one.
 */
using SimpleJSON;
using BraleZo.ReversiD.Models;

namespace BraleZo.ReversiD.Main.Models
{
	public class ImmutableReverseCoinSaleModel : AppModel
	{
		public ImmutableReverseCoinSaleModel(JSONNode node=null)
		{
			// A null node leaves GoodsId, SalePrice and both times at 0.
			if (node != null) {
				Parse(node);
			}
		}

		/// <summary>
		/// 変化後の商品ID
		/// </summary>
		public int GoodsId {
			get;
			private set;
		}

		/// <summary>
		/// 変化後の価格
		/// </summary>
		public int SalePrice {
			get;
			private set;
		}

		/// <summary>
		/// セールの開始時間
		/// </summary>
		public double FromTime {
			get;
			protected set;
		}

		/// <summary>
		/// セールの終了時間
		/// </summary>
		public double ToTime {
			get;
			protected set;
		}

		private void Parse(JSONNode node)
		{
			GoodsId = ParseJSONValue<int>(node, "goods_id", 0);
			// A zero goods_id skips the rest, so price, FromTime and ToTime stay 0.
			if (GoodsId == 0) {
				return;
			}
			SalePrice = ParseJSONValue<int>(node, "sale_price", 0);
			FromTime = ParseJSONValue<double>(node, "from_time", 0);
			ToTime = ParseJSONValue<double>(node, "to_time", -1);
		}
	}
}
