/*
 * Shop entry for a single card. The card itself is parsed from the same JSON node as the shop
 * fields, its Name_JP becomes the item name, and the required class fields are read with defaults.
 */
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;

using SimpleJSON;

namespace BraleZo.ReversiD.Main.Models {
    public class ImmutableShopItemCardModel : AbstractShopItemModel, IShopCard {
        public ImmutableShopItemCardModel(JSONNode node) {
            Parse(node);
        }

        public ImmutableCardModel Card { get; private set; }

        public override string ToString() {
            return string.Format("[ImmutableShopItemCardModel: Card={0}, {1}]", Card, base.ToString());
        }

        public override bool Purchasable(double unixtime) {
            if(!base.Purchasable(unixtime)) {
                // 期間内でない場合は不可
                return false;
            }
            // Only a RemainCount of exactly 0 blocks purchase; any other value passes this check.
            if(0 == RemainCount) {
                // 在庫切れの場合は不可
                return false;
            }
            return true;
        }

        protected virtual void Parse(JSONNode node) {
            ParseReverseCoinInfo(node);
            Card = new ImmutableCardModel(node);
            Name = Card.Name_JP;
            NeedClassPoint = ParseJSONValue<int>(node, "need_class_point", 0);
            NeedClassId = ParseEnum<ClassMatchId>(node, "need_class_id", ClassMatchId.UNKNOWN);
            // The class name defaults to null rather than to an empty string.
            NeedClassName = ParseJSONValue<string>(node, "need_class_name", null);
        }
    }
}
