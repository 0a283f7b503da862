/*
 * Holds a card box's scroll offset, sort settings and checked filter indexes, and sorts or filters
 * card lists with a given CardSort.
 */
using System.Collections.Generic;
using BraleZo.ReversiD.Models;

namespace BraleZo.ReversiD.Main.Models
{
    public interface ICardBoxState
    {
        float ScrollY { get; set; }
        ICardSortInfo CardSortInfo { get; set; }
        /// <summary>
        /// Has the same nested shape that IFilterInfoList.GetCheckedIndexList returns.
        /// </summary>
        List<List<int>> CheckedFilterIndexList { get; }
        void ResetScrollY();
        void SetCheckedFilterList(List<List<int>> list);
        List<ImmutableCardModel> Sort(CardSort cardSort, List<ImmutableCardModel> targetCardList);
        List<ImmutableCardModel> Filter(CardSort cardSort, CardFilterInfoList filterInfo, List<ImmutableCardModel> targetCardList);
    }
}
