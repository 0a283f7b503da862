using UnityEngine;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Prefs;
using BraleZo.ReversiD.Utils;

namespace BraleZo.ReversiD.Main.Helpers
{
    /// <summary>
    /// デッキの種類ごとの扱い、専用デッキでのカードの補正、最後に使ったデッキの記録.
    /// Deck numbers are 1-based, as the deck lists' indexers are used with No - 1.
    /// </summary>
    public static class DeckHelper
    {
        /// <summary>
        /// 専用デッキ (cup and class match decks, which carry their own deck rule).
        /// </summary>
        public static bool IsSpecialDeck(DeckType deckType)
        {
            return deckType == DeckType.CUP || deckType == DeckType.CLASS_MATCH;
        }

        /// <summary>
        /// Trial decks are given as they are; the player's own decks can be edited.
        /// </summary>
        public static bool EditableDeckType(DeckType deckType)
        {
            return deckType != DeckType.TRIAL_DECK && deckType != DeckType.UNKNOWN;
        }

        /// <summary>
        /// No text table holds the deck types' names: the type's own name is shown.
        /// </summary>
        public static string GetDeckTypeName(DeckType deckType)
        {
            return deckType.ToString();
        }

        /// <summary>
        /// As GetDeckTypeName: no text table holds a shorter name.
        /// </summary>
        public static string GetDeckTypeShortName(DeckType deckType)
        {
            return deckType.ToString();
        }

        /// <summary>
        /// No text table holds the sort titles: the sort's own name is shown.
        /// </summary>
        public static string GetStockDeckSortTitle(StockDeckSort sort)
        {
            return sort.ToString();
        }

        /// <summary>
        /// The area a deck view fills on the deck screens: the stage less the tab and navigation bars.
        /// </summary>
        public static Rect GetStandardDisplayRect()
        {
            return LayoutUtils.RECT_EXCLUDE_TAB_NAV_BAR;
        }

        /// <summary>
        /// The cost the deck type's cost cuts take off the card: a cut for its card id, else for
        /// its rarity. A negative cut raises the cost.
        /// </summary>
        public static int GetCostCut(DeckTypeInfoModel info, ImmutableCardModel card)
        {
            if (info == null || info.CostCuts == null || card == null)
            {
                return 0;
            }
            var cut = 0;
            foreach (var costCut in info.CostCuts)
            {
                var matches = string.IsNullOrEmpty(costCut.CardId) ? costCut.Rarity == card.Rarity : costCut.CardId == card.Id;
                if (matches)
                {
                    cut += costCut.CostCut;
                }
            }
            return cut;
        }

        public static int GetSpecialCost(DeckTypeInfoModel info, ImmutableCardModel card)
        {
            return card.Cost - GetCostCut(info, card);
        }

        public static int GetSpecialATK(IElementCorrection elementCorrection, ImmutableCardModel card)
        {
            return Mathf.RoundToInt(card.ATK * GetCoefficient(elementCorrection, card.Tribe, false));
        }

        public static int GetSpecialHP(IElementCorrection elementCorrection, ImmutableCardModel card)
        {
            return Mathf.RoundToInt(card.HP * GetCoefficient(elementCorrection, card.Tribe, true));
        }

        /// <summary>
        /// The tribe's coefficient, 1 for no correction or another tribe (as CardSpecialInfo reads it).
        /// </summary>
        private static float GetCoefficient(IElementCorrection c, Tribe tribe, bool hp)
        {
            if (c == null)
            {
                return 1f;
            }
            switch (tribe)
            {
                case Tribe.GOD:
                    return hp ? c.GodHPCoefficient : c.GodAttackCoefficient;
                case Tribe.DEMON:
                    return hp ? c.EvilHPCoefficient : c.EvilAttackCoefficient;
                case Tribe.DRAGON:
                    return hp ? c.DragonHPCoefficient : c.DragonAttackCoefficient;
            }
            return 1f;
        }

        /// <summary>
        /// The list shown first: the trial decks when a trial deck was used last and there are any.
        /// </summary>
        public static DeckType GetDisplayDeckType(CardDeckListModel trialDeckList)
        {
            if (trialDeckList != null && trialDeckList.DeckCount > 0 && UserPrefs.GetLastUseDeckType() == DeckType.TRIAL_DECK)
            {
                return DeckType.TRIAL_DECK;
            }
            return DeckType.NORMAL;
        }

        /// <summary>
        /// The deck number last used in the list: for trial decks the one whose id was saved,
        /// else the number saved for the list's type, else the list's own (the server's) number;
        /// 1 when that is no deck of the list.
        /// </summary>
        public static int GetLastDeckNo(CardDeckListModel deckList)
        {
            var no = deckList.LastUseDeckNo;
            if (deckList.IsTrial)
            {
                var trialDeckId = UserPrefs.GetLastUseTrialDeckId();
                for (var i = 0; i < deckList.DeckCount; i++)
                {
                    if (deckList[i].TrialDeckId == trialDeckId)
                    {
                        no = i + 1;
                    }
                }
            }
            else if (PlayerPrefs.HasKey(UserPrefs.KEY_LAST_USE_DECK_NO + deckList.Type))
            {
                no = UserPrefs.GetLastUseDeckNo(deckList.Type.ToString());
            }
            return (no < 1 || no > deckList.DeckCount) ? 1 : no;
        }

        public static void SaveLastUseDeckNo(CardDeckListModel deckList, int deckNo)
        {
            UserPrefs.SaveLastUseDeckNo(deckList.Type.ToString(), deckNo);
            UserPrefs.SaveLastUseDeckType(deckList.Type);
            UserPrefs.Save();
        }

        public static void SaveLastUseTrialDeckId(string trialDeckId)
        {
            UserPrefs.SaveLastUseTrialDeckId(trialDeckId);
            UserPrefs.SaveLastUseDeckType(DeckType.TRIAL_DECK);
            UserPrefs.Save();
        }
    }
}
