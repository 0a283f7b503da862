/*
 * Reads one balance entry of a purchase result from JSON, tagged with the product id it belongs
 * to. Parse fills every field once, with a fallback for missing keys.
 */
using System;
using BraleZo.ReversiD.Models;
using UnityEngine;
using SimpleJSON;

namespace BraleZo.ReversiD.Main.Models
{
    /// <summary>
    /// 紐づけているゲーム内アイテムの持つ情報
    /// </summary>
    [Serializable]
    public class ImmutableSakashoBalanceModel : AppModel
    {
        public ImmutableSakashoBalanceModel(int productId, JSONNode node)
        {
            ProductId = productId;
            Parse(node);
        }

        public int ProductId { get; private set; }
        public int Id { get; private set; }
        public string Name { get; private set; }
        public int Paid { get; private set; }
        public int Free { get; private set; }
        /// <summary>
        /// Total is read from its own key, not computed from Paid and Free.
        /// </summary>
        public int Total { get; private set; }
        public string Description { get; private set; }
        public JSONArray InventoryIds { get; private set; }

        public override string ToString()
        {
            return string.Format("[ImmutableSakashoBalanceModel:\nId={0}, \nName={1}, \nPaid={2}, \nTotal={3}, \nFree={4}, \nDescription={5}, \nInventoryIds={6}]",
                Id, Name, Paid, Total, Free, Description, InventoryIds);
        }

        private void Parse(JSONNode node)
        {
            Description = ParseJSONValue<string>(node, "description", string.Empty);
            Free = ParseJSONValue<int>(node, "free", 0);
            Id = ParseJSONValue<int>(node, "id", 0);

            // InventoryIds stays null when inventory_ids is absent, and ToString then prints that
            // slot as empty.
            if (ValidateJSONValue(node, "inventory_ids"))
            {
                InventoryIds = node["inventory_ids"].AsArray;
            }

            Name = ParseJSONValue<string>(node, "name", string.Empty);
            Paid = ParseJSONValue<int>(node, "paid", 0);
            Total = ParseJSONValue<int>(node, "total", 0);
        }
    }
}
