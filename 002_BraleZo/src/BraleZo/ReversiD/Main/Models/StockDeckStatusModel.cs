/*
 * Reads the stock deck summary: the oldest deck's id and name and the stock count.
 * IsFullFavoriteStockDeck is true only when the count is exactly 100 and no oldest deck name was
 * parsed. IsStockEmpty is true only when the count is 0.
 */
using SimpleJSON;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Common;

namespace BraleZo.ReversiD.Main.Models
{
	public class StockDeckStatusModel : AppModel
	{
		public StockDeckStatusModel(JSONNode node)
		{
			Parse(node);
		}

		/// <summary>
		/// 一番古いデッキの作成ID（DBで利用しているもの）
		/// </summary>
		public int		OldestDeckId						{ get; private set; }

		/// <summary>
		/// 一番古いデッキの作成名
		/// </summary>
		public string	OldestDeckName						{ get; private set; }

		/// <summary>
		/// スタック中デッキ数
		/// </summary>
		public int		StockCount							{ get; private set; }



		/// <summary>
		/// 全てお気に入りの枠満員かどうか
		/// </summary>
		public bool IsFullFavoriteStockDeck					{ get { return StockCount == 100 && OldestDeckName == null ; } }

		/// <summary>
		/// スタックデッキが一つもないかどうか
		/// </summary>
		public bool IsStockEmpty							{ get { return StockCount == 0; } }



		private void Parse(JSONNode node)
		{
			OldestDeckId		= ParseJSONValue<int>(node, "oldest_deck_id");
			OldestDeckName		= ParseJSONValue<string>(node, "oldest_deck_name");
			// Both status flags are derived from this count.
			StockCount			= ParseJSONValue<int>(node, "stock_cnt");
		}
	}
}
