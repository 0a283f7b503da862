using System.Collections.Generic;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Models;

namespace BraleZo.ReversiD.Main.Helpers
{
    /// <summary>
    /// デッキマスター: a full deck (16 cards) is COMBINATION with 10 or more gods, CONTROL with
    /// 10 or more demons, BEATDOWN with 10 or more dragons, DECK with 4 or more of each, else
    /// NONE. While building, a single-tribe master allows at most 6 cards of the other tribes and
    /// DECK at most 8 of one tribe (the rules AutoDeckHelper, TribeCounter and the alerts state).
    /// </summary>
    public static class DeckMasterHelper
    {
        private const int SINGLE_TRIBE_MIN = 10;
        private const int SINGLE_TRIBE_OTHERS_MAX = 6;
        private const int EACH_TRIBE_MIN = 4;
        private const int EACH_TRIBE_MAX = 8;

        /// <summary>
        /// No text table holds the deck masters' names: the master's own name is shown.
        /// </summary>
        public static string GetName(DeckMaster deckMaster)
        {
            return deckMaster.ToString();
        }

        /// <summary>
        /// As GetName: no text table holds a description, so the name stands for it.
        /// </summary>
        public static string GetDescription(DeckMaster deckMaster)
        {
            return deckMaster.ToString();
        }

        public static DeckMaster GetDeckMaster(ICardDeck deck)
        {
            var counter = new TribeCounter(CardsOf(deck));
            if (counter.count[Tribe.GOD] >= SINGLE_TRIBE_MIN) return DeckMaster.COMBINATION;
            if (counter.count[Tribe.DEMON] >= SINGLE_TRIBE_MIN) return DeckMaster.CONTROL;
            if (counter.count[Tribe.DRAGON] >= SINGLE_TRIBE_MIN) return DeckMaster.BEATDOWN;
            if (counter.count[Tribe.GOD] >= EACH_TRIBE_MIN && counter.count[Tribe.DEMON] >= EACH_TRIBE_MIN && counter.count[Tribe.DRAGON] >= EACH_TRIBE_MIN)
            {
                return DeckMaster.DECK;
            }
            return DeckMaster.NONE;
        }

        /// <summary>
        /// Why the owned cards can't make a deck of the master: the tribes they hold too few of.
        /// </summary>
        public static List<DeckMasterDisableReason> GetDeckMasterDisableReasons(DeckMaster deckMaster, List<ImmutableCardModel> cardList)
        {
            var reasons = new List<DeckMasterDisableReason>();
            var counter = new TribeCounter(cardList);
            var min = deckMaster == DeckMaster.DECK ? EACH_TRIBE_MIN : SINGLE_TRIBE_MIN;
            if ((deckMaster == DeckMaster.COMBINATION || deckMaster == DeckMaster.DECK) && counter.count[Tribe.GOD] < min)
            {
                reasons.Add(DeckMasterDisableReason.SHORT_GOD);
            }
            if ((deckMaster == DeckMaster.CONTROL || deckMaster == DeckMaster.DECK) && counter.count[Tribe.DEMON] < min)
            {
                reasons.Add(DeckMasterDisableReason.SHORT_DEMON);
            }
            if ((deckMaster == DeckMaster.BEATDOWN || deckMaster == DeckMaster.DECK) && counter.count[Tribe.DRAGON] < min)
            {
                reasons.Add(DeckMasterDisableReason.SHORT_DRAGON);
            }
            return reasons;
        }

        /// <summary>
        /// Whether the deck, with beforeCard replaced by afterCard (either may be null), can still
        /// become a deck of the master.
        /// </summary>
        public static bool ValidateTribe(DeckMaster deckMaster, ICardDeck targetDeck, ImmutableCardModel beforeCard, ImmutableCardModel afterCard)
        {
            var cards = CardsOf(targetDeck);
            if (beforeCard != null)
            {
                cards.RemoveAll(card => card.UqId == beforeCard.UqId);
            }
            if (afterCard != null)
            {
                cards.Add(afterCard);
            }
            var count = new TribeCounter(cards).count;
            switch (deckMaster)
            {
                case DeckMaster.COMBINATION:
                    return count[Tribe.DEMON] + count[Tribe.DRAGON] <= SINGLE_TRIBE_OTHERS_MAX;
                case DeckMaster.CONTROL:
                    return count[Tribe.GOD] + count[Tribe.DRAGON] <= SINGLE_TRIBE_OTHERS_MAX;
                case DeckMaster.BEATDOWN:
                    return count[Tribe.GOD] + count[Tribe.DEMON] <= SINGLE_TRIBE_OTHERS_MAX;
                case DeckMaster.DECK:
                    return count[Tribe.GOD] <= EACH_TRIBE_MAX && count[Tribe.DEMON] <= EACH_TRIBE_MAX && count[Tribe.DRAGON] <= EACH_TRIBE_MAX;
            }
            return true;
        }

        private static List<ImmutableCardModel> CardsOf(ICardDeck deck)
        {
            var cards = deck == null ? new List<ImmutableCardModel>() : deck.ToList();
            cards.RemoveAll(card => card == null);
            return cards;
        }
    }
}
