/*
 * Decodes one battle reward: the "type" field picks which single payload is read, and the others
 * stay at their defaults. Gold reads an amount, while card and evolution item build their models
 * from the whole reward node.
 */
namespace BraleZo.ReversiD.Main.Models
{
    using BraleZo.ReversiD.Common;
    using BraleZo.ReversiD.Models;
    using SimpleJSON;
    using System;

    public class ImmutableBattleRewardModel : AppModel
    {
        /// <summary>
        /// Only the payload matching mType is filled, so Type tells which of the other fields
        /// carries data.
        /// </summary>
        protected BattleReward mType;
        protected int mGoldAmount;
        protected ImmutableCardModel mCard;
        protected ImmutableEvolutioItemModel mEvolutionItem;

        public ImmutableBattleRewardModel(JSONNode node)
        {
            this.Parse(node);
        }

        private void Parse(JSONNode node)
        {
            this.mType = ParseEnum<BattleReward>(node, "type", BattleReward.UNKNOWN);
            // Any other type, including UNKNOWN when the field is missing, fills no payload, so
            // GoldAmount is 0 and Card and EvolutionItem are null.
            switch (this.mType)
            {
                case BattleReward.GOLD:
                    this.mGoldAmount = ParseJSONValue<int>(node, "amount", 0);
                    break;

                case BattleReward.CARD:
                    // The card model receives the full reward node rather than a child object, so
                    // card fields sit beside "type".
                    this.mCard = new ImmutableCardModel(node);
                    break;

                case BattleReward.EVOITEM:
                    this.mEvolutionItem = new ImmutableEvolutioItemModel(node);
                    break;
            }
        }

        public override string ToString()
        {
            return string.Format("[ImmutableBattleRewardModel: Type={0}, GoldAmount={1}, Card={2}, EvolutionItem={3}]", new object[] { this.Type, this.GoldAmount, this.Card, this.EvolutionItem });
        }

        public BattleReward Type
        {
            get
            {
                return this.mType;
            }
        }

        public int GoldAmount
        {
            get
            {
                return this.mGoldAmount;
            }
        }

        public ImmutableCardModel Card
        {
            get
            {
                return this.mCard;
            }
        }

        public ImmutableEvolutioItemModel EvolutionItem
        {
            get
            {
                return this.mEvolutionItem;
            }
        }
    }
}
