/*
 * Collects the results of a purchase sync from one JSON node: distributed rewards, the box slot
 * change, currency counts, tutorial status, the new sale list and result messages. Parse runs in
 * the constructor and hands the same node to the reward and message models.
 */
using System;
using BraleZo.ReversiD.Models;
using SimpleJSON;


namespace BraleZo.ReversiD.Main.Models
{
    [Serializable]
    public class ImmutablePurchaseSyncModel : AppModel
    {
        public ImmutablePurchaseSyncModel(JSONNode node)
        {
            Parse(node);
        }

        public ImmutableDistRewardsModel DistRewards { get; private set; }

        // 全体の処理が終了した時点でのVC数
        public int VC { get; private set; }
        // ストレージの最大スロット数
        public ImmutableBeforeAfterModel<int> MaxBoxSlot { get; private set; }

        // 有償VC数
        public int VCCountPaid { get; private set; }
        // 無償VC数
        public int VCCountFree { get; private set; }

        // Tutorial Status
        public string TutorialStatus { get; private set; }

        // 販売一覧
        public ImmutablePurchaseSaleListModel NewSaleList { get; private set; }

        public ResultMessageListModel ResultMessageList { get; private set; }

        private void Parse(JSONNode node)
        {
            // 配布報酬
            DistRewards = new ImmutableDistRewardsModel(node);

            // ボックス枠
            if (ValidateJSONValue(node, "max_box_slot_before"))
            {
                // MaxBoxSlot stays null unless max_box_slot_before is present.
                MaxBoxSlot = new ImmutableBeforeAfterModel<int>(node, "max_box_slot", 0);
            }

            // 通貨
            VCCountPaid = ParseJSONValue<int>(node, "vc_count_paid", 0);
            VCCountFree = ParseJSONValue<int>(node, "vc_count_free", 0);
            // VC is the sum of the two counts, so for example 100 paid and 50 free give 150.
            VC = VCCountPaid + VCCountFree;

            // チュートリアル
            TutorialStatus = ParseJSONValue<string>(node, "tutorial_status", null);

            // セール
            if (ValidateJSONValue(node, "sale"))
            {
                // Without a sale key, NewSaleList stays null, which differs from the empty list
                // built from an empty array.
                NewSaleList = new ImmutablePurchaseSaleListModel(node["sale"].AsArray);
            }

            // Result Message ｜ 報酬結果通知
            ResultMessageList = new ResultMessageListModel(node);
        }
    }
}
