/*
 * Builds filtered card collections for a card box view. Filter maps a CardFilter to one of: a copy
 * of the whole box, cards not in any deck, a copy of one deck's box, or cards of one tribe. It
 * then copies the box's sort order onto the result so the user's sorting survives filtering. The
 * list overload of FilterByTribe narrows a plain card list, and GetFilterLabel gives the display
 * name of each filter.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Main.Models;

namespace BraleZo.ReversiD.Main.Helpers
{
    /// <summary>
    /// フィルタ処理を行うヘルパ
    /// </summary>
    public static class CardBoxFilterHelper
    {
        /// <summary>
        /// Only the three tribe filters narrow the list, into a new list from FindAll. Any other
        /// filter returns the same list instance that was passed in, not a copy.
        /// </summary>
        public static List<ImmutableCardModel> FilterByTribe(List<ImmutableCardModel> cards, CardFilter filter)
        {
            Tribe targetTribe = Tribe.UNKNOWN;

            switch (filter)
            {
            case CardFilter.TRIBE_GOD:
                targetTribe = Tribe.GOD;
                break;
            case CardFilter.TRIBE_DEMON:
                targetTribe = Tribe.DEMON;
                break;
            case CardFilter.TRIBE_DRAGON:
                targetTribe = Tribe.DRAGON;
                break;
            }

            if (targetTribe == Tribe.UNKNOWN)
            {
                return cards;
            }
            else
            {
                return cards.FindAll(card => card.Tribe == targetTribe);
            }
        }

        /// <summary>
        /// フィルタ処理を行う
        /// </summary>
        public static MutableCardBoxModel Filter(ImmutableCardDeckListModel deckList, CardFilter filter)
        {
            //allならそのままのカードボックスデータを返す
            MutableCardBoxModel ret = null;

            switch (filter)
            {
            case CardFilter.ALL:
                // A mutable copy, so callers can change the result without touching deckList.
                ret = deckList.CardBox.MutableCopy();
                break;
            case CardFilter.DECK_NOT:
                ret = FilterByDeckNotUse(deckList.CardBox);
                break;
            case CardFilter.DECK_1:
            case CardFilter.DECK_2:
            case CardFilter.DECK_3:
            case CardFilter.DECK_4:
            case CardFilter.DECK_5:
            case CardFilter.DECK_6:
            case CardFilter.DECK_7:
            case CardFilter.DECK_8:
            case CardFilter.DECK_9:
            case CardFilter.DECK_10:
                // The filter's numeric value minus one indexes deckList, so DECK_1 reaches
                // deckList[0] only if DECK_1 equals 1.
                var deckIndex = (int)filter;
                ret = deckList[deckIndex - 1].CardBox.MutableCopy();
                break;
            case CardFilter.TRIBE_GOD:
                // Passing the card box selects the private ImmutableCardBoxModel overload, not the
                // public list version.
                ret = FilterByTribe(deckList.CardBox, Tribe.GOD);
                break;
            case CardFilter.TRIBE_DEMON:
                ret = FilterByTribe(deckList.CardBox, Tribe.DEMON);
                break;
            case CardFilter.TRIBE_DRAGON:
                ret = FilterByTribe(deckList.CardBox, Tribe.DRAGON);
                break;
            default:
                // An unhandled filter logs and leaves ret null, so the sort step is skipped and
                // Filter returns null.
                Debug.LogError("Invalid CardFilter : " + filter.ToString() + "\n");
                break;
            }

            //カードソートを保存した状態のままにしておく
            if (ret != null)
            {
                // Deck boxes are shown in the main box's sort order, not their own.
                ret.SortOrder = deckList.CardBox.SortOrder;
            }

            return ret;
        }

        /// <summary>
        /// CardFilterに対応するフィルターの名称を取得する.
        /// </summary>
        /// <param name="filter">対象のフィルタ.</param>
        /// <returns>名称</returns>
        public static string GetFilterLabel(CardFilter filter)
        {
            // Unhandled filters log and return this empty string.
            string ret = string.Empty;
            switch (filter)
            {
            case CardFilter.ALL:
                ret = "全ての駒";
                break;
            case CardFilter.DECK_1:
                ret = "デッキ1";
                break;
            case CardFilter.DECK_2:
                ret = "デッキ2";
                break;
            case CardFilter.DECK_3:
                ret = "デッキ3";
                break;
            case CardFilter.DECK_4:
                ret = "デッキ4";
                break;
            case CardFilter.DECK_5:
                ret = "デッキ5";
                break;
            case CardFilter.DECK_6:
                ret = "デッキ6";
                break;
            case CardFilter.DECK_7:
                ret = "デッキ7";
                break;
            case CardFilter.DECK_8:
                ret = "デッキ8";
                break;
            case CardFilter.DECK_9:
                ret = "デッキ9";
                break;
            case CardFilter.DECK_10:
                ret = "デッキ10";
                break;
            case CardFilter.DECK_NOT:
                ret = "デッキ外";
                break;
            case CardFilter.TRIBE_GOD:
                ret = "神属性";
                break;
            case CardFilter.TRIBE_DEMON:
                ret = "魔属性";
                break;
            case CardFilter.TRIBE_DRAGON:
                ret = "竜属性";
                break;
            default:
                Debug.LogError("Invalid CardFilter: " + filter.ToString());
                break;
            }
            return ret;
        }



        /// <summary>
        /// カードデッキ未使用のみ抽出
        /// </summary>
        static MutableCardBoxModel FilterByDeckNotUse(ImmutableCardBoxModel cardBox)
        {
            MutableCardBoxModel ret = new MutableCardBoxModel();
            foreach (ImmutableCardModel card in cardBox)
            {
                // Cards flagged IsBusy are left out, and the rest are added in box order.
                if (!card.IsBusy)
                {
                    ret.AddCard(card, true);
                }
            }

            return ret;
        }

        /// <summary>
        /// 属性でフィルタ
        /// </summary>
        static MutableCardBoxModel FilterByTribe(ImmutableCardBoxModel cardBox, Tribe tribe)
        {
            MutableCardBoxModel ret = new MutableCardBoxModel();
            foreach (ImmutableCardModel card in cardBox)
            {
                // Builds a new box of the matching cards; an empty source or no match gives an
                // empty box, not null.
                if (card.Tribe == tribe)
                {
                    ret.AddCard(card, true);
                }
            }

            return ret;
        }

        /// <summary>
        /// Typeでフィルタ
        /// </summary>
        static MutableCardBoxModel FilterByType(ImmutableCardBoxModel cardBox, int type)
        {
            MutableCardBoxModel ret = new MutableCardBoxModel();
            foreach (ImmutableCardModel card in cardBox)
            {
                // Compares the raw integer card type.
                if (card.CardType == type)
                {
                    ret.AddCard(card, true);
                }
            }

            return ret;
        }

        /// <summary>
        /// スキルでフィルタ
        /// </summary>
        static MutableCardBoxModel FilterBySkill(ImmutableCardBoxModel cardBox, SkillType type)
        {
            MutableCardBoxModel ret = new MutableCardBoxModel();
            foreach (ImmutableCardModel card in cardBox)
            {
                // Cards without a primary skill are skipped rather than compared.
                if (card.Skill_Primary != null && card.Skill_Primary.Type == type)
                {
                    ret.AddCard(card, true);
                }
            }

            return ret;
        }

        /// <summary>
        /// Same as FilterBySkill but tests the secondary skill, skipping cards without one.
        /// </summary>
        static MutableCardBoxModel FilterByComboSkill(ImmutableCardBoxModel cardBox, SkillType type)
        {
            MutableCardBoxModel ret = new MutableCardBoxModel();
            foreach (ImmutableCardModel card in cardBox)
            {
                if (card.Skill_Secondary != null && card.Skill_Secondary.Type == type)
                {
                    ret.AddCard(card, true);
                }
            }

            return ret;
        }
    }
}
