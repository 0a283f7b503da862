/*
 * Turns the server's response to a gacha draw into the drawn cards plus optional extras, tied to
 * the gacha that was drawn. The constructor copies that gacha's type before parsing, so the gacha
 * must not be null. Parse keeps only cards whose output_type is missing or equal to gacha, and
 * records the first-time cards and the highest rarity. It reads the campaign reward, mixing items
 * and bingo through their CreateIfExists helpers.
 */
using BraleZo.ReversiD.Models;
using SimpleJSON;
using System.Collections.Generic;
using BraleZo.ReversiD.Common;

namespace BraleZo.ReversiD.Main.Models
{
    public class ImmutableGachaResultModel : AppModel
    {
        public GachaType Type { get; protected set; }

        public ImmutableGachaModel Gacha { get; protected set; }

        public ImmutableDistRewardsModel DistRewards { get; private set; }

        public List<ImmutableCardModel> Cards { get; private set; }

        public int Addition { get; private set; }

        public List<ImmutableCardModel> FirstGetCards { get; private set; }

        public RarityType BestRartiyType { get; private set; }

        public ImmutableLiliaRewardModel LiliaReward { get; private set; }

        public ImmutableGachaMixingItemModel MixingItems { get; private set; }

        public ImmutableGachaBingoModel Bingo { get; private set; }

        public ResultMessageListModel ResultMessageList { get; private set; }

        public ImmutableGachaResultModel(ImmutableGachaModel gacha, JSONNode node)
        {
            Gacha = gacha;
            Type = Gacha.Type;
            Parse(node);
        }

        private void Parse(JSONNode node)
        {
            DistRewards = new ImmutableDistRewardsModel(node);
            Cards = new List<ImmutableCardModel>();
            FirstGetCards = new List<ImmutableCardModel>();
            JSONArray array = node["card"].AsArray;
            BestRartiyType = RarityType.UNKNOWN;
            foreach (JSONNode itemNode in array)
            {
                // Cards with any other output_type are skipped, so they appear in neither list and
                // do not count toward the best rarity.
                if (itemNode["output_type"] != null && itemNode["output_type"].Value != "gacha") continue;

                var paramCard = new MutableCardModel(itemNode);
                // Each kept card's flag is reset to UNKNOWN before it is stored.
                paramCard.Flag = Common.CardFlag.UNKNOWN;
                Cards.Add(paramCard);

                if (paramCard.IsFirstGet)
                {
                    FirstGetCards.Add(paramCard);
                }

                // BestRartiyType starts at UNKNOWN and only rises by enum order, so with no kept
                // cards it stays UNKNOWN.
                if (paramCard.RarityType > BestRartiyType)
                {
                    BestRartiyType = paramCard.RarityType;
                }
            }

            Addition = ParseJSONValue<int>(node, "addition", 0);
            LiliaReward = ImmutableLiliaRewardModel.CreateIfExists("lilia_1", node["campaign"]);
            MixingItems = ImmutableGachaMixingItemModel.CreateIfExists(node["mixing_item"]);
            Bingo = ImmutableGachaBingoModel.CreateIfExists(node["bingo"]);
            ResultMessageList = new ResultMessageListModel(node);
        }
    }
}
