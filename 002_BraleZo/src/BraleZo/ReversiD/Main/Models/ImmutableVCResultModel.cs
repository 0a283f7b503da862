/*
 * Holds the outcome of a value-token purchase read from a response JSON node. The item id comes
 * from the caller, and before/after pairs are built for the token count and, only when their keys
 * are present, for stamina and the box slot maximum. Stamina and MaxBoxSlot therefore stay null
 * for responses without those keys, so readers must null-check them.
 */
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;

using SimpleJSON;

namespace BraleZo.ReversiD.Main.Models
{
    /// <summary>
    /// バリュートークン結果モデル
    /// </summary>
    public class ImmutableVCResultModel : AppModel
    {
        /// <summary>
        /// 購入アイテムID
        /// </summary>
        /// <value>The item identifier.</value>
        public VCItemId ItemId { get; private set; }

        /// <summary>
        /// 購入に使用したバリュートークン数
        /// </summary>
        /// <value>The vc.</value>
        public ImmutableBeforeAfterModel<int> VC { get; private set; }

        /// <summary>
        /// スタミナ回復アイテムを購入した結果
        /// </summary>
        /// <value>The stamina.</value>
        public ImmutableBeforeAfterModel<int> Stamina { get; private set; }

        /// <summary>
        /// ボックス増加アイテムを購入した結果
        /// </summary>
        /// <value>The max slot.</value>
        public ImmutableBeforeAfterModel<int> MaxBoxSlot { get; private set; }

        /// <summary>
        /// ItemId is taken from the argument rather than from the node, so it reflects what the
        /// caller asked to buy.
        /// </summary>
        public ImmutableVCResultModel(VCItemId itemId, JSONNode node)
        {
            ItemId = itemId;
            Parse(node);
        }

        public override string ToString()
        {
            return string.Format("[ImmutableVCResultModel: VC={0}, Stamina={1}, MaxBoxSlot={2}]", VC, Stamina, MaxBoxSlot);
        }

        private void Parse(JSONNode node)
        {
            // VC is built unconditionally from the "vc" key prefix with a default of 0, unlike the
            // two optional pairs below.
            VC = new ImmutableBeforeAfterModel<int>(node, "vc", 0);
            // Stamina is created only when "stamina_before" passes ValidateJSONValue; otherwise it
            // keeps its default of null.
            if (ValidateJSONValue(node, "stamina_before"))
            {
                Stamina = new ImmutableBeforeAfterModel<int>(node, "stamina", 0);
            }
            // The same presence rule applies to "max_box_slot_before", leaving MaxBoxSlot null
            // when it is absent.
            if (ValidateJSONValue(node, "max_box_slot_before"))
            {
                MaxBoxSlot = new ImmutableBeforeAfterModel<int>(node, "max_box_slot", 0);
            }
        }
    }
}
