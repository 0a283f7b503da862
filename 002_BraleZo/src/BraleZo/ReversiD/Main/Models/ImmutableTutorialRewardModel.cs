/*
 * Parses the result of claiming a tutorial reward: whether it was received, the gold before and
 * after, and the granted items. The presence of gold_after alone decides IsReceived. When it is
 * absent, parsing stops early, both gold values stay 0 and the item list stays empty but not null.
 */
using BraleZo.ReversiD.Models;
using SimpleJSON;
using System.Collections.Generic;

namespace BraleZo.ReversiD.Main.Models
{
    /// <summary>
    /// チュートリアルの報酬アイテム
    /// </summary>
    public class ImmutableTutorialRewardModel : AppModel
    {
        /// <summary>
        /// コンストラクタから初期化を行う
        /// </summary>
        /// <param name="node">JSONノード</param>
        public ImmutableTutorialRewardModel(JSONNode node)
        {
            // All properties are final after this call; there are no setters outside Parse.
            Parse(node);
        }

        /// <summary>
        /// 報酬を受け取ったかどうか
        /// </summary>
        public bool IsReceived { get; private set; }

        /// <summary>
        /// 受け取る前のゴールド数
        /// </summary>
        public long GoldBefore { get; private set; }

        /// <summary>
        /// 受け取った後のゴールド数
        /// </summary>
        public long GoldAfter { get; private set; }

        /// <summary>
        /// 商品
        /// </summary>
        public List<ImmutableVCItemModel> Items { get; private set; }

        public override string ToString()
        {
            return string.Format(
                "[ImmutableTutorialRewardModel: IsReceived={0}, GoldBefore={1}, GoldAfter={2}, Items={3}]",
                IsReceived, GoldBefore, GoldAfter, Items
            );
        }

        private void Parse(JSONNode node)
        {
            // 受け取った後のゴールド数があれば受け取っているとみなす
            IsReceived = ValidateJSONValue(node, "gold_after");

            // 商品リストを初期化
            Items = new List<ImmutableVCItemModel>();

            // -----------------------------------------
            // ▼パースを開始

            if (!IsReceived)
            {
                // 受け取っていない場合はパースをしない
                return;
            }

            // Read as int and widened into the long properties; a missing gold_before is read as 0
            // even when gold_after is present.
            GoldAfter = ParseJSONValue<int>(node, "gold_after", 0);
            GoldBefore = ParseJSONValue<int>(node, "gold_before", 0);

            // 商品があれば解析する
            if (ValidateJSONValue(node, "item"))
            {
                // Items are parsed only when the item key validates, so a receipt without items
                // keeps the empty list.
                var items = node["item"].AsArray;

                // 受け取った商品を追加
                foreach (JSONNode subChild in items)
                {
                    // Each element becomes one ImmutableVCItemModel, appended in array order.
                    var item = new ImmutableVCItemModel(subChild);
                    Items.Add(item);
                }
            }

            // ▲パース終了
            // -----------------------------------------
        }
    }
}
