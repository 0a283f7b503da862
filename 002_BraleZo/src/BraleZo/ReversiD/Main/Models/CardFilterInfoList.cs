/*
 * Combines every filter in the list by intersection and sorts the result, for plain card lists and
 * for shop entries. Each filter runs on the full input, not on the previous result, so only cards
 * that pass all filters remain.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BraleZo.ReversiD.Main.Helpers;
using BraleZo.ReversiD.Models;

namespace BraleZo.ReversiD.Main.Models
{
    public class CardFilterInfoList : FilterInfoList
    {
        public CardFilterInfoList()
        {
        }

        public List<ImmutableCardModel> Filter(List<ImmutableCardModel> allCards, CardSort cardSort = CardSort.GETTIME)
        {
            // Seeds the result with the first filter; the loop runs it again, which leaves the
            // intersection unchanged. An empty filter list throws at this index.
            var result = ((AbstractCardFilterInfo)this.mFilterList[0]).Filter(allCards).Cast<ImmutableCardModel>();
            this.mFilterList.ForEach(delegate(IFilterInfo info)
            {
                // Intersect uses default equality and yields distinct items, so a card appearing
                // twice in the input appears once in the output.
                result = result.Intersect(((AbstractCardFilterInfo)info).Filter(allCards));
            });
            return CardSortHelper.Sort(result.ToList<ImmutableCardModel>(), cardSort);
        }

        public List<IShopCard> Filter(List<IShopCard> allRecerseCoinCardList, CardSort cardSort = CardSort.GETTIME)
        {
            List<ImmutableCardModel> allCards = allRecerseCoinCardList.Select(item => item.Card).ToList();
            var result = ((AbstractCardFilterInfo)this.mFilterList[0]).Filter(allCards).Cast<ImmutableCardModel>();
            this.mFilterList.ForEach(delegate(IFilterInfo info)
            {
                result = result.Intersect(((AbstractCardFilterInfo)info).Filter(allCards));
            });
            var list = result
                .Select(card => allRecerseCoinCardList.Find(item => (object)item.Card == (object)card))
                .ToList();
            return CardSortHelper.SortReverseCoinCardList(list, cardSort);
        }
    }
}
