using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;

using SimpleJSON;

namespace BraleZo.ReversiD.Main.Models
{
    /// <summary>
    /// バリュートークン購入アイテムモデル
    /// </summary>
    public class ImmutableVCItemModel : AppModel
    {
        /// <summary>
        /// 追加最大ボックス数
        /// </summary>
        public const int ADD_MAX_BOX_SLOT = 5;

        /// <summary>
        /// 購入アイテムID (ローカル用)
        /// </summary>
        /// <value>The item identifier.</value>
        public VCItemId ItemId { get; protected set; }

        /// <summary>
        /// 購入アイテムID
        /// </summary>
        /// <value>The identifier.</value>
        public string Id { get; protected set; }

        /// <summary>
        /// 購入アイテム名
        /// </summary>
        /// <value>The name.</value>
        public string Name { get; protected set; }

        /// <summary>
        /// アイテム説明
        /// </summary>
        /// <value>The description.</value>
        public string Description { get; protected set; }

        /// <summary>
        /// 価格
        /// </summary>
        /// <value>The price.</value>
        public int Price { get; protected set; }

        /// <summary>
        /// 購入限度
        /// </summary>
        /// <value>The buy count.</value>
        public int BuyCount { get; protected set; }

        /// <summary>
        /// 残り個数
        /// </summary>
        /// <value>The count.</value>
        public int Count { get; protected set; }

        /// <summary>
        /// 購入可能
        /// </summary>
        /// <value><c>true</c> if available; otherwise, <c>false</c>.</value>
        public bool Available { get; protected set; }

        public ImmutableVCItemModel(JSONNode node)
        {
            Parse(node);
        }

        public override string ToString()
        {
            return string.Format("[ImmutableVCItemModel: Id={0}, Name={1}, Description={2}, Price={3}, Available={4}, ItemId={5}]", Id, Name, Description, Price, Available, ItemId);
        }

        private void Parse(JSONNode node)
        {
            // Every field falls back to a default when its key is absent, so a sparse server node
            // still yields a complete model with empty strings, zeros and false.
            Id = ParseJSONValue(node, "item_id", string.Empty);
            Name = ParseJSONValue(node, "item_name", string.Empty);
            Description = ParseJSONValue(node, "desc", string.Empty);
            Price = ParseJSONValue(node, "price", 0);
            BuyCount = ParseJSONValue(node, "buy_count", 0);
            Count = ParseJSONValue(node, "count", 0);
            Available = ParseJSONValue(node, "available", false);
            // The same "item_id" value is read twice: Id keeps the raw server string, while ItemId
            // maps it onto the local enum. Ids with no matching member become VCItemId.UNKNOWN.
            ItemId = ParseEnum<VCItemId>(node, "item_id", VCItemId.UNKNOWN);
        }
    }
}
