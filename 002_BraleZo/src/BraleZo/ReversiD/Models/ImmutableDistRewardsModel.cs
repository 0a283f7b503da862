/*
 * Parses a distributed-rewards JSON node into before/after pairs for each currency and counter,
 * plus lists of cards and evolution items. A pair is built only when its "<prefix>_before" key
 * validates, so a null pair means that quantity was absent. Cards and EvoItems are assigned on
 * every path through Parse. IsEmpty reports whether nothing at all was present.
 */
using System.Collections.Generic;
using SimpleJSON;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main.Models;
using UnityEngine;
using UniLinq;

namespace BraleZo.ReversiD.Models
{
    public class ImmutableDistRewardsModel : AppModel
    {
        public ImmutableDistRewardsModel(JSONNode node)
        {
            Parse(node);
        }

        public ImmutableBeforeAfterModel<long> Gold { get; private set; }
        public ImmutableBeforeAfterModel<long> ReverseCoin { get; private set; }
        public ImmutableBeforeAfterModel<long> BattleCoin { get; private set; }
        public ImmutableBeforeAfterModel<int> VC { get; private set; }
        public ImmutableBeforeAfterModel<long> CupPoint { get; private set; }
        public List<ImmutableCardModel> Cards { get; private set; }
        public List<ImmutableEvolutionItemModel> EvoItems { get; private set; }
        public ImmutableBeforeAfterModel<int> CurrentNormalCard { get; private set; }
        public ImmutableBeforeAfterModel<int> CurrentReinforceCard { get; private set; }

        /// <summary>
        /// True when every pair is null and both lists are empty. It depends on Parse always
        /// assigning the lists, since Count on a null list would throw.
        /// </summary>
        public bool IsEmpty
        {
            get
            {
                bool result = Gold == null
                    && ReverseCoin == null
                    && BattleCoin == null
                    && CurrentNormalCard == null
                    && CurrentReinforceCard == null
                    && VC == null
                    && CupPoint == null
                    && Cards.Count == 0
                    && EvoItems.Count == 0;

                return result;
            }
        }

        private void Parse(JSONNode node)
        {
            // A null node still yields two empty lists, so IsEmpty and callers can use them
            // without null checks. Every pair stays null.
            if (node == null)
            {
                Debug.LogError("node is null");
                Cards = new List<ImmutableCardModel>();
                EvoItems = new List<ImmutableEvolutionItemModel>();
                return;
            }

            if (node["card"] == null)
            {
                Cards = new List<ImmutableCardModel>();
            }
            else
            {
                // Each child of "card" becomes one ImmutableCardModel, in node order; "evoitem"
                // below is handled the same way.
                Cards = node["card"].Childs.Select(i => new ImmutableCardModel(i)).ToList();
            }

            if (node["evoitem"] == null)
            {
                EvoItems = new List<ImmutableEvolutionItemModel>();
            }
            else
            {
                EvoItems = node["evoitem"].Childs.Select(i => new ImmutableEvolutionItemModel(i)).ToList();
            }

            // Only the _before key is checked; the matching _after key is read with the default 0
            // passed here. So gold_before 100 with no usable gold_after gives Before 100 and After
            // 0.
            if (ValidateJSONValue(node, "gold_before"))
            {
                Gold = new ImmutableBeforeAfterModel<long>(node, "gold", 0);
            }

            if (ValidateJSONValue(node, "reverse_coin_before"))
            {
                ReverseCoin = new ImmutableBeforeAfterModel<long>(node, "reverse_coin", 0);
            }

            if (ValidateJSONValue(node, "vc_before"))
            {
                VC = new ImmutableBeforeAfterModel<int>(node, "vc", 0);
            }

            if (ValidateJSONValue(node, "cup_point_before"))
            {
                CupPoint = new ImmutableBeforeAfterModel<long>(node, "cup_point", 0);
            }

            if (ValidateJSONValue(node, "battle_coin_before"))
            {
                BattleCoin = new ImmutableBeforeAfterModel<long>(node, "battle_coin", 0);
            }

            if (ValidateJSONValue(node, "curr_normal_card_before"))
            {
                CurrentNormalCard = new ImmutableBeforeAfterModel<int>(node, "curr_normal_card", 0);
            }

            if (ValidateJSONValue(node, "curr_reinforce_card_before"))
            {
                CurrentReinforceCard = new ImmutableBeforeAfterModel<int>(node, "curr_reinforce_card", 0);
            }
        }
    }
}
