/*
 * Orders lists of cards for display under a chosen CardSort value and supplies the label and title
 * text shown for each sort. Shop entries go through SortReverseCoinCardList, which applies a chain
 * of stable OrderBy passes, while owned cards go through Sort, which builds one OrderBy/ThenBy
 * chain per sort. GetSortLabel and GetSortTitle map the same enum to strings, and Rotate steps a
 * deck sort through a fixed five-step cycle. Nothing here keeps state between calls; only the
 * FAVORITE branch of Sort reads outside data, through UserManager.
 */
namespace BraleZo.ReversiD.Main.Helpers
{
    using System.Collections.Generic;
    using System.Linq;

    using Common;
    using UnityEngine;
    using Models;

    using ImmutableCardModel = BraleZo.ReversiD.Models.ImmutableCardModel;

    public static class CardSortHelper
    {
        /// <summary>
        /// Returns a new list and leaves allList untouched. Because LINQ OrderBy is a stable sort,
        /// each later pass becomes the primary key and the earlier passes survive only as
        /// tie-breakers. So the pass written last in each case decides the order the player sees
        /// first.
        /// </summary>
        public static List<Main.Models.IShopCard> SortReverseCoinCardList(List<Main.Models.IShopCard> allList, CardSort sort)
        {
            // Reference number descending is the base order and the final tie-breaker for every
            // case. A sort value not handled by the switch returns the list in just this order.
            var sortedList = allList.OrderByDescending(item => item.Card.ReferenceNo).ToList();

            switch (sort)
            {
                case CardSort.RARITY:
                    // The net order is RarityType ascending first. Ties fall to ToTime with
                    // non-positive values last, then to Tribe, then to ReferenceNo descending.
                    sortedList = sortedList.OrderBy(item => item.Card.Tribe).ToList();
                    // A ToTime of zero or below is treated as double.MaxValue so that it sorts
                    // after every real deadline. For example, ToTime values 0, 500 and 300 come
                    // out as 300, 500, 0.
                    sortedList = sortedList.OrderBy(item => item.ToTime <= 0 ? double.MaxValue : item.ToTime).ToList();
                    sortedList = sortedList.OrderBy(item => item.Card.RarityType).ToList();
                    break;
                case CardSort.ELEMENT:
                    // The net order is Tribe first, then RarityType, then ToTime with non-positive
                    // values last, then ReferenceNo descending.
                    sortedList = sortedList.OrderBy(item => item.ToTime <= 0 ? double.MaxValue : item.ToTime).ToList();
                    sortedList = sortedList.OrderBy(item => item.Card.RarityType).ToList();
                    sortedList = sortedList.OrderBy(item => item.Card.Tribe).ToList();
                    break;
                case CardSort.PURCHASE_REVERSE_COIN_PRICE:
                    sortedList = sortedList.OrderBy(item => item.Card.Tribe).ToList();
                    sortedList = sortedList.OrderBy(item => item.Card.RarityType).ToList();
                    // The highest price comes first. Entries with equal prices keep the rarity,
                    // then tribe, then reference-number order from the passes above.
                    sortedList = sortedList.OrderByDescending(item => item.Price).ToList();
                    break;
                case CardSort.PURCHASE_FROM_TIME:
                    sortedList = sortedList.OrderBy(item => item.Card.Tribe).ToList();
                    sortedList = sortedList.OrderBy(item => item.Card.RarityType).ToList();
                    // FromTime descending puts the most recently started entries first.
                    sortedList = sortedList.OrderByDescending(item => item.FromTime).ToList();
                    break;
                case CardSort.PURCHASE_TO_TIME:
                    sortedList = sortedList.OrderBy(item => item.Card.Tribe).ToList();
                    sortedList = sortedList.OrderBy(item => item.Card.RarityType).ToList();
                    // The soonest ToTime comes first, and entries whose ToTime is zero or below
                    // drop to the end, as in the RARITY case.
                    sortedList = sortedList.OrderBy(item => item.ToTime <= 0 ? double.MaxValue : item.ToTime).ToList();
                    break;
            }

            return sortedList;
        }
        /// <summary>
        /// Each case builds one OrderBy followed by ThenBy steps, and each ThenBy only reorders
        /// cards that tie on every key before it. Because OrderBy is stable, cards equal on all
        /// keys keep their input order. The result is always a new list, so cards itself is never
        /// reordered.
        /// </summary>
        public static List<ImmutableCardModel> Sort(List<ImmutableCardModel> cards, CardSort sort)
        {
            // Every branch either replaces this list or, for ROOT_CARD_ID, appends to it. An empty
            // input therefore yields an empty list in every case.
            var sorted = new List<ImmutableCardModel>();

            switch (sort)
            {
                case CardSort.GETTIME:
                    {
                        // Newest GetTime first. Cards obtained at the same time fall back to Tribe
                        // ascending, then the higher rarity.
                        sorted = cards
                            .OrderByDescending((card) => card.GetTime)
                            .ThenBy((card) => card.Tribe)
                            .ThenByDescending((card) => card.RarityType)
                            .ThenByDescending((card) => card.ReferenceNo)
                            .ToList();
                    }
                    break;
                case CardSort.RARITY:
                    {
                        // Here RarityType is descending, while the RARITY case of
                        // SortReverseCoinCardList orders the same key ascending.
                        sorted = cards
                            .OrderByDescending((card) => card.RarityType)
                            .ThenBy((card) => card.Tribe)
                            .ThenByDescending((card) => card.ReferenceNo)
                            .ThenByDescending((card) => card.Level)
                            .ThenByDescending((card) => card.GetTime)
                            .ToList();
                    }
                    break;
                case CardSort.ELEMENT:
                    {
                        sorted = cards
                            .OrderBy((card) => card.Tribe)
                            .ThenByDescending((card) => card.RarityType)
                            .ThenByDescending((card) => card.ReferenceNo)
                            .ThenByDescending((card) => card.Level)
                            .ThenByDescending((card) => card.GetTime)
                            .ToList();
                    }
                    break;
                case CardSort.TYPE:
                    {
                        // This is the one sort whose tie-breakers end at Level rather than
                        // GetTime.
                        sorted = cards
                            .OrderBy((card) => card.CardType)
                            .ThenBy((card) => card.Tribe)
                            .ThenByDescending((card) => card.RarityType)
                            .ThenByDescending((card) => card.ReferenceNo)
                            .ThenByDescending((card) => card.Level)
                            .ToList();
                    }
                    break;
                case CardSort.LEVEL:
                    {
                        sorted = cards
                            .OrderByDescending((card) => card.Level)
                            .ThenBy((card) => card.Tribe)
                            .ThenByDescending((card) => card.RarityType)
                            .ThenByDescending((card) => card.ReferenceNo)
                            .ThenByDescending((card) => card.GetTime)
                            .ToList();
                    }
                    break;
                case CardSort.HP:
                    {
                        sorted = cards
                            .OrderByDescending((card) => card.HP)
                            .ThenBy((card) => card.Tribe)
                            .ThenByDescending((card) => card.RarityType)
                            .ThenByDescending((card) => card.ReferenceNo)
                            .ThenByDescending((card) => card.GetTime)
                            .ToList();
                    }
                    break;
                case CardSort.ATTACK:
                    {
                        sorted = cards
                            .OrderByDescending((card) => card.ATK)
                            .ThenBy((card) => card.Tribe)
                            .ThenByDescending((card) => card.RarityType)
                            .ThenByDescending((card) => card.ReferenceNo)
                            .ThenByDescending((card) => card.GetTime)
                            .ToList();
                    }
                    break;
                case CardSort.COST:
                    {
                        sorted = cards
                            .OrderByDescending((card) => card.Cost)
                            .ThenBy((card) => card.Tribe)
                            .ThenByDescending((card) => card.RarityType)
                            .ThenByDescending((card) => card.ReferenceNo)
                            .ThenByDescending((card) => card.GetTime)
                            .ToList();
                    }
                    break;
                case CardSort.SKILL1:
                    {
                        // A SortNo of 0 is replaced by 100000 so that those cards go after every
                        // card with a real number. For example, SortNo values 3, 0 and 1 come out
                        // as 1, 3, 0. Within one SortNo, the higher skill level comes first.
                        sorted = cards
                            //ソート順でソートし１か２の順番で表示
                            .OrderBy((card) => card.Skill_Primary.SortNo != 0 ? card.Skill_Primary.SortNo : 100000)
                            .ThenByDescending((card) => card.Skill_Primary.Level)
                            .ThenBy((card) => card.Tribe)
                            .ThenByDescending((card) => card.RarityType)
                            .ThenByDescending((card) => card.ReferenceNo)
                            .ToList();
                    }
                    break;
                case CardSort.SKILL2:
                    {
                        // This mirrors SKILL1 but reads Skill_Secondary. A SortNo of 0 again
                        // becomes 100000 and lands last.
                        sorted = cards
                            //ソート順でソートし１か２の順番で表示
                            .OrderBy((card) => card.Skill_Secondary.SortNo != 0 ? card.Skill_Secondary.SortNo : 100000)
                            .ThenByDescending((card) => card.Skill_Secondary.Level)
                            .ThenBy((card) => card.Tribe)
                            .ThenByDescending((card) => card.RarityType)
                            .ThenByDescending((card) => card.ReferenceNo)
                            .ToList();
                    }
                    break;
                case CardSort.REF_NO:
                    {
                        sorted = cards
                            .OrderBy((card) => card.ReferenceNo)
                            .ThenBy((card) => card.Tribe)
                            .ThenByDescending((card) => card.RarityType)
                            .ThenByDescending((card) => card.GetTime)
                            .ToList();
                    }
                    break;
                case CardSort.REVERSE_COIN:
                    {
                        // Unlike HP, ATK and Cost, this key is ascending, so the smallest
                        // SaleReverseCoin comes first.
                        sorted = cards
                            .OrderBy((card) => card.SaleReverseCoin)
                            .ThenBy((card) => card.Tribe)
                            .ThenByDescending((card) => card.RarityType)
                            .ThenByDescending((card) => card.ReferenceNo)
                            .ThenByDescending((card) => card.GetTime)
                            .ToList();
                    }
                    break;
                case CardSort.FAVORITE:
                    {
                        // The key is int.MaxValue for a favourite and 0 otherwise, so sorting
                        // descending puts every favourite ahead of every non-favourite.
                        // Favorite.IsExist is called once for each card while the sort runs.
                        sorted = cards
                            .OrderByDescending((card) => UserManager.Instance.User.Favorite.IsExist(card) ? int.MaxValue : 0)
                            .ThenByDescending((card) => card.RarityType)
                            .ThenBy((card) => card.Tribe)
                            .ThenByDescending((card) => card.ReferenceNo)
                            .ThenByDescending((card) => card.Level)
                            .ThenByDescending((card) => card.GetTime)
                            .ToList();
                    }
                    break;
                case CardSort.ROOT_CARD_ID:
                    {
                        //グループごとでソートして並び替えたいのでグループごとにSortしていく
                        var grouped = cards.GroupBy((card) => card.RootCardId).Select(grp => grp.ToList()).ToList();
                        for (var i = 0; i < grouped.Count; i++)
                        {
                            var group = grouped[i];
                            // Inside a group, cards are ordered by Tribe, then higher rarity, then
                            // higher reference number, then level, then GetTime.
                            group = group
                                .OrderBy((card) => card.Tribe)
                                .ThenByDescending((card) => card.RarityType)
                                .ThenByDescending((card) => card.ReferenceNo)
                                .ThenByDescending((card) => card.Level)
                                .ThenByDescending((card) => card.GetTime)
                                .ToList();
                            grouped[i] = group.ToList();
                        }

                        // After the inner sort, group[0] is each group's lead card, and whole
                        // groups are ranked by that card alone. For example, a group led by a
                        // rarity-5 card of Tribe 1 comes before one led by a rarity-3 card of the
                        // same tribe.
                        foreach (var group in grouped.OrderBy((group) => group[0].Tribe).ThenByDescending((group) => group[0].RarityType).ThenByDescending((group) => group[0].ReferenceNo))
                        {
                            // Appending each group whole keeps cards that share a RootCardId next
                            // to each other in the result.
                            sorted.AddRange(group);
                        }
                        break;
                    }

                case CardSort.PLUS:
                    {
                        // The key is the sum of the two plus values, for example HPPlus 3 and
                        // AttackPlus 2 give 5 and rank ahead of a card whose sum is 4. Level is
                        // compared before ReferenceNo here, the reverse of most other cases.
                        sorted = cards
                            .OrderByDescending((card) => card.HPPlus + card.AttackPlus)
                            .ThenBy((card) => card.Tribe)
                            .ThenByDescending((card) => card.RarityType)
                            .ThenByDescending((card) => card.Level)
                            .ThenByDescending((card) => card.ReferenceNo)
                            .ThenByDescending((card) => card.GetTime)
                            .ToList();
                    }
                    break;
                default:
                    {
                        // For an unhandled sort value, the method logs a warning and returns a
                        // plain copy in input order, not the original list.
                        Debug.LogWarning("何もしない > CardSort: " + sort);
                        sorted = cards.ToList();
                    }
                    break;
            }
            return sorted;
        }

        public static string GetSortLabel(CardSort sort)
        {
            // "?" is returned, together with a logged error, for any value without a case.
            var sortLabel = "?";
            switch (sort)
            {
                case CardSort.GETTIME:
                    sortLabel = "入手順";
                    break;
                case CardSort.RARITY:
                    sortLabel = "レア順";
                    break;
                case CardSort.ELEMENT:
                    sortLabel = "属性順";
                    break;
                case CardSort.ATTACK:
                    sortLabel = "攻撃力順";
                    break;
                case CardSort.LEVEL:
                    sortLabel = "レベル順";
                    break;
                case CardSort.HP:
                    sortLabel = "HP順";
                    break;
                case CardSort.COST:
                    sortLabel = "コスト順";
                    break;
                case CardSort.TYPE:
                    sortLabel = "印順";
                    break;
                case CardSort.SKILL1:
                    sortLabel = "スキル順";
                    break;
                case CardSort.SKILL2:
                    sortLabel = "コンボ順";
                    break;
                case CardSort.REF_NO:
                    sortLabel = "図鑑順";
                    break;
                case CardSort.REVERSE_COIN:
                    sortLabel = "コイン順";
                    break;
                case CardSort.PURCHASE_FROM_TIME:
                    sortLabel = "追加日";
                    break;
                case CardSort.PURCHASE_TO_TIME:
                    sortLabel = "交換期限";
                    break;
                case CardSort.PURCHASE_REVERSE_COIN_PRICE:
                    // PURCHASE_REVERSE_COIN_PRICE shares its label string with REVERSE_COIN, but
                    // GetSortTitle gives the two different titles.
                    sortLabel = "コイン順";
                    break;
                case CardSort.FAVORITE:
                    sortLabel = "お気に入順";
                    break;
                case CardSort.ROOT_CARD_ID:
                    sortLabel = "同キャラ順";
                    break;
                case CardSort.PLUS:
                    sortLabel = "プラス順";
                    break;
                default:
                    Debug.LogError("Invalid CardSort : " + sort);
                    break;
            }
            return sortLabel;
        }

        public static string GetSortTitle(CardSort sort)
        {
            // As in GetSortLabel, an unknown value yields "?" and logs an error.
            var sortTitle = "?";
            switch (sort)
            {
                case CardSort.GETTIME:
                    sortTitle = "入手";
                    break;
                case CardSort.RARITY:
                    sortTitle = "レアリティ";
                    break;
                case CardSort.ELEMENT:
                    sortTitle = "属性";
                    break;
                case CardSort.ATTACK:
                    sortTitle = "攻撃力（ATK）";
                    break;
                case CardSort.LEVEL:
                    sortTitle = "レベル（LV）";
                    break;
                case CardSort.HP:
                    sortTitle = "HP";
                    break;
                case CardSort.COST:
                    sortTitle = "コスト";
                    break;
                case CardSort.TYPE:
                    sortTitle = "印";
                    break;
                case CardSort.SKILL1:
                    sortTitle = "スキル";
                    break;
                case CardSort.SKILL2:
                    sortTitle = "コンボスキル";
                    break;
                case CardSort.REF_NO:
                    sortTitle = "図鑑No";
                    break;
                case CardSort.REVERSE_COIN:
                    sortTitle = "逆転コイン";
                    break;
                case CardSort.PURCHASE_FROM_TIME:
                    sortTitle = "追加日";
                    break;
                case CardSort.PURCHASE_TO_TIME:
                    sortTitle = "交換期限";
                    break;
                case CardSort.PURCHASE_REVERSE_COIN_PRICE:
                    sortTitle = "必要コイン";
                    break;
                case CardSort.FAVORITE:
                    sortTitle = "お気に入り";
                    break;
                case CardSort.ROOT_CARD_ID:
                    sortTitle = "同キャラ";
                    break;
                case CardSort.PLUS:
                    sortTitle = "プラス値";
                    break;
                default:
                    Debug.LogError("Invalid CardSort : " + sort);
                    break;
            }
            return sortTitle;
        }

        /// <summary>
        /// デッキで使われるカードソートを回転させる
        /// </summary>
        public static CardSort Rotate(CardSort deckCardSort)
        {
            // The values form a closed cycle: RARITY, ATTACK, HP, SKILL1, SKILL2 and back to
            // RARITY. Five calls therefore return to the starting sort.
            switch (deckCardSort)
            {
                case CardSort.RARITY:
                    return CardSort.ATTACK;
                case CardSort.ATTACK:
                    return CardSort.HP;
                case CardSort.HP:
                    return CardSort.SKILL1;
                case CardSort.SKILL1:
                    return CardSort.SKILL2;
                case CardSort.SKILL2:
                    return CardSort.RARITY;
                default:
                    // Any sort outside the cycle is logged and returned unchanged, so repeated
                    // calls stay on that value.
                    Debug.LogWarning("指定されたCardSortには対応していません");
                    return deckCardSort;
            }
        }
    }
}
