/*
 * Narrows lists of card models by evolution type, tribe, card type, reinforce card type, deck
 * membership, or a skill or fairy matching a target card. Filters that take a criteria list treat
 * an empty one as no filter and return the input list object itself. Otherwise FindAll or
 * Where/ToList builds a new list in the input order. Each method is independent, so one result can
 * be passed into another to combine criteria.
 */
using System.Collections.Generic;
using System.Linq;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Models;

namespace BraleZo.ReversiD.Main.Helpers
{
    public static class CardBoxMultiFilterHelper
    {
        public static List<ImmutableCardModel> FilterByEvolutionType(
            List<ImmutableCardModel> cards,
            List<EvolutionType> targetList)
        {
            if (targetList.Count == 0)
            {
                return cards;
            }

            // A card passes if it has an evolution of any listed type at APIClock's current time;
            // the clock is read again for each check.
            return cards.FindAll(card => targetList.Any(type => card.ExistEvolutionCardByType(APIClock.Instance.Now, type)));
        }

        public static List<ImmutableCardModel> FilterByTribe(
            List<ImmutableCardModel> cards,
            List<Tribe> tribeList)
        {
            if (tribeList.Count == 0)
            {
                return cards;
            }

            // Keeps cards whose Tribe appears in the list; duplicate tribes in the list do not
            // change the result.
            return cards.FindAll(card => tribeList.Contains(card.Tribe));
        }

        public static List<ImmutableCardModel> FilterSameSkill(ImmutableCardModel targetCard, List<ImmutableCardModel> cards)
        {
            // Compares primary skills only; how null skills are treated is decided by
            // IsNotNullAndSameSkill. The target card itself passes if it is in the list and
            // matches.
            var filterdCard = cards.Where(card => PowerUpValidator.IsNotNullAndSameSkill(targetCard.Skill_Primary, card.Skill_Primary));
            return filterdCard.ToList();
        }

        public static List<ImmutableCardModel> FilterSameComboSkill(ImmutableCardModel targetCard, List<ImmutableCardModel> cards)
        {
            // Same as FilterSameSkill, but compares the secondary skills.
            var filterdCard = cards.Where(card => PowerUpValidator.IsNotNullAndSameSkill(targetCard.Skill_Secondary, card.Skill_Secondary));
            return filterdCard.ToList();
        }

        public static List<ImmutableCardModel> FilterSameFairy(ImmutableCardModel targetCard, List<ImmutableCardModel> cards)
        {
            // A card passes when either the skill fairy check or the combo skill fairy check
            // succeeds.
            var filterdCard = cards.Where(card => PowerUpValidator.ValidateSkillFairy(targetCard, card) || PowerUpValidator.ValidateComboSkillFairy(targetCard, card));
            return filterdCard.ToList();
        }

        public static List<ImmutableCardModel> FilterByCardType(
            List<ImmutableCardModel> cards,
            List<int> cardTypeList)
        {
            if (cardTypeList.Count == 0)
            {
                return cards;
            }

            return cards.FindAll(card => cardTypeList.Contains(card.CardType));
        }

        public static List<ImmutableCardModel> FilterByExcludeReinforce(
            List<ImmutableCardModel> cards)
        {
            // An empty input is returned as is; otherwise a new list without the reinforce card
            // type is built.
            if (cards.Count == 0)
            {
                return cards;
            }

            return cards.FindAll(card => card.CardType != StaticData.Instance.ReinforceCardType);
        }

        public static List<ImmutableCardModel> FilterByReinforce(
            List<ImmutableCardModel> cards)
        {
            if (cards.Count == 0)
            {
                return cards;
            }

            // Reuses FilterByCardType with a one-item list, so only cards of the reinforce type
            // remain.
            return FilterByCardType(cards, new List<int> { StaticData.Instance.ReinforceCardType });
        }

        public static List<ImmutableCardModel> FilterByDeck(
            List<ImmutableCardModel> allCards,
            List<ICardDeck> targetDeckList)
        {
            // デッキ絞込みが0のときは、全カードを返す
            if (targetDeckList.Count == 0)
            {
                return allCards;
            }

            // Builds the union of cards across all decks. Null slots are skipped, and
            // List.Contains keeps a card shared by two decks from being added twice.
            var targetCards = new List<ImmutableCardModel>();
            targetDeckList.ForEach(deck =>
            {
                foreach (ImmutableCardModel card in deck)
                {
                    if (card != null && !targetCards.Contains(card))
                    {
                        targetCards.Add(card);
                    }
                }
            });

            // The result keeps allCards order and holds only cards also found in a deck; deck
            // cards absent from allCards are dropped.
            return allCards.FindAll(card => targetCards.Contains(card));
        }
    }
}
