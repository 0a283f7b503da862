/*
 * Reads an evolution item's shop data from a JSON node into read-only properties, with a default
 * for each absent key, and formats them in ToString for debugging. The constructor parses at once,
 * so the object is complete when created.
 */
using System;

using SimpleJSON;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;

namespace BraleZo.ReversiD.Main.Models {
    public class ImmutableEvolutionItemModel : AbstractShopItemModel {
        public ImmutableEvolutionItemModel(JSONNode node) {
            Parse(node);
        }

        public EvolutionItemType Type { get; protected set; }
        public string Id { get; protected set; }
        public int Count { get; protected set; }
        public ImmutableBeforeAfterModel<int> RewardCount { get; protected set; }
        public int SalePrice { get; protected set; }
        public int Rarity { get; protected set; }
        public int NeedCount { get; protected set; }
        public bool IsSpecial { get; protected set; }

        public override string ToString() {
            return string.Format("[ImmutableEvolutioItemModel: Type={0}, Id={1}, Name={2}, Count={3}, RewardCount={4}, SalePrice={5}, Rarity={6}, NeedCount={7}, IsSpecial={8}]", Type, Id, Name, Count, RewardCount, SalePrice, Rarity, NeedCount, IsSpecial);
        }

        protected void Parse(JSONNode node) {
            // A missing or unknown type falls back to UNKNOWN; strings default to empty and
            // numbers to 0.
            Type = ParseEnum<EvolutionItemType>(node, "type", EvolutionItemType.UNKNOWN);
            Id = ParseJSONValue<string>(node, "evoitem_id", string.Empty);
            // Name is the property inherited from the shop item base.
            Name = ParseJSONValue<string>(node, "evoitem_name", string.Empty);
            Count = ParseJSONValue<int>(node, "count", 0);
            Rarity = ParseJSONValue<int>(node, "rarity", 0);
            NeedCount = ParseJSONValue<int>(node, "need_count", 0);
            SalePrice = ParseJSONValue<int>(node, "sale_price", 0);
            IsSpecial = ParseJSONValue<bool>(node, "special", false);

            // RewardCount is built only when the node carries "count_before". Otherwise it stays
            // null, so callers must check it.
            if(ValidateJSONValue(node, "count_before")) {
                RewardCount = new ImmutableBeforeAfterModel<int>(node, "count", 0);
            }
            // Reverse-coin fields are read by the base class from the same node.
            ParseReverseCoinInfo(node);
        }
    }
}
