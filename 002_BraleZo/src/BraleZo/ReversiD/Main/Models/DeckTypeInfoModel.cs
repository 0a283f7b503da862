/*
 * Holds per-deck-type rules parsed from an optional JSON node: cost limit, regulation text, cost
 * cuts, board id, date and element correction. It also keeps a cache of CardSpecialInfo keyed by
 * card Id that is filled on demand. CardDeckModel reads MaxCost from this model through its Info
 * property.
 */
using System.Collections.Generic;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using SimpleJSON;

namespace BraleZo.ReversiD.Main.Models
{
    public class DeckTypeInfoModel : AppModel
    {
        /// <summary>
        /// Maps card Id to its CardSpecialInfo; entries are added only by GetCardSpecialInfo.
        /// </summary>
        Dictionary<string, CardSpecialInfo> mInfoDic;

        public DeckTypeInfoModel(DeckType type, JSONNode node = null)
        {
            Type = type;
            mInfoDic = new Dictionary<string, CardSpecialInfo>();
            Parse(node);
        }

        public DeckType Type { get; private set; }
        public int MaxCost { get; private set; }
        public string RegulationText { get; private set; }
        public List<ImmutableDeckCostCutModel> CostCuts { get; private set; }
        public string BoardId { get; private set; }
        public string Date { get; private set; }
        public IElementCorrection ElementCorrection { get; private set; }

        public CardSpecialInfo GetCardSpecialInfo(ImmutableCardModel card)
        {
            if (card == null) {
                return null;
            }

            // Cards with the same Id share one CardSpecialInfo, which is built on the first
            // request and reused afterwards.
            if (mInfoDic.ContainsKey(card.Id)) {
                return mInfoDic[card.Id];
            }

            CardSpecialInfo info = new CardSpecialInfo(this, card);
            mInfoDic[card.Id] = info;
            return info;
        }

        private void Parse(JSONNode node)
        {
            // A missing deck_cost falls back to int.MaxValue, so it acts as no cost limit.
            MaxCost         = ParseJSONValue<int>(node, "deck_cost", int.MaxValue);
            RegulationText  = ParseJSONValue<string>(node, "deck_regulation", string.Empty);
            ParseDeckCostCut(node);
            BoardId         = ParseJSONValue<string>(node, "board_id");
            Date            = ParseJSONValue<string>(node, "date");
            // ElementCorrection stays null when the key is absent, and ApplyElementCorrection
            // treats null as no change.
            if (ValidateJSONValue(node, "element_correction")) {
                ElementCorrection = new ImmutableElementCorrectionModel(node["element_correction"]);
            }
        }

        private void ParseDeckCostCut(JSONNode node)
        {
            // The list is created before the checks, so CostCuts is empty rather than null when
            // the node or the key is missing.
            CostCuts = new List<ImmutableDeckCostCutModel>();

            if (node == null || node["deck_cost_cut"] == null) {
                return;
            }
            
            var array = node["deck_cost_cut"].AsArray;

            foreach (JSONNode jsonNode in array) {
                var cost = new ImmutableDeckCostCutModel(jsonNode);
                CostCuts.Add(cost);
            }
        }
    }
}
