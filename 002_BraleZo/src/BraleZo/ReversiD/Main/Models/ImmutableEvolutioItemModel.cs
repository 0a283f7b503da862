/*
 * Reads an evolution item from one JSON node. The item's own fields (type, id, name, counts,
 * rarity, sale price, special flag) are parsed first, then the shared shop fields through
 * ParseReverseCoinInfo on the same node. Name comes from evoitem_name, because the shared parsing
 * does not set it.
 */
using System;
using SimpleJSON;
using BraleZo.ReversiD.Models;

namespace BraleZo.ReversiD.Main.Models
{
	public class ImmutableEvolutioItemModel : AbstractReverseCoinShopItemModel
	{
		public ImmutableEvolutioItemModel(JSONNode node)
		{
			Parse(node);
		}

		/// <summary>
		/// アイテムのタイプ
		/// </summary>
		public EvolutionItemType Type {
			get;
			protected set;
		}

		/// <summary>
		/// ID
		/// </summary>
		public string Id {
			get;
			protected set;
		}

		/// <summary>
		/// 所持数
		/// </summary>
		public int Count {
			get;
			protected set;
		}

		/// <summary>
		/// 進化チャレンジを受けた結果に返ってくる変化前／後の所持枚数
		/// </summary>
		public ImmutableBeforeAfterModel<int> RewardCount {
			get;
			protected set;
		}

		/// <summary>
		/// 売却価格
		/// </summary>
		public int SalePrice {
			get;
			protected set;
		}

		/// <summary>
		/// レアリティ
		/// </summary>
		public int Rarity {
			get;
			protected set;
		}

		/// <summary>
		/// 必要個数
		/// </summary>
		public int NeedCount {
			get;
			protected set;
		}

		/// <summary>
		/// 特別フラグ
		/// </summary>
		public bool IsSpecial {
			get;
			protected set;
		}

		public override string ToString()
		{
			return string.Format ("[ImmutableEvolutioItemModel: Type={0}, Id={1}, Name={2}, Count={3}, RewardCount={4}, SalePrice={5}, Rarity={6}, NeedCount={7}, IsSpecial={8}]", Type, Id, Name, Count, RewardCount, SalePrice, Rarity, NeedCount, IsSpecial);
		}

		protected void Parse(JSONNode node)
		{
			// Type falls back to UNKNOWN, and the numbers fall back to 0 when their keys are
			// absent.
			Type      = ParseEnum <EvolutionItemType>(node, "type", EvolutionItemType.UNKNOWN);
			Id        = ParseJSONValue<string>(node, "evoitem_id", string.Empty);
			Name      = ParseJSONValue<string>(node, "evoitem_name", string.Empty);
			Count     = ParseJSONValue<int>(node, "count", 0);
			Rarity    = ParseJSONValue<int>(node, "rarity", 0);
			NeedCount = ParseJSONValue<int>(node, "need_count", 0);
			SalePrice = ParseJSONValue<int>(node, "sale_price", 0);
			IsSpecial = ParseJSONValue<bool>(node, "special", false);

			// RewardCount is built only when the node carries count_before; otherwise it stays
			// null.
			if (ValidateJSONValue (node, "count_before")) {
				RewardCount = new ImmutableBeforeAfterModel<int> (node, "count", 0);
			}

			// Runs last, so a zero goods_id ends the shop parsing early but leaves the item fields
			// set above intact.
			ParseReverseCoinInfo(node);
		}
	}
}
