/*
 * Base for card box screen states. Each subclass narrows the full card list through
 * GetDisplayableCardList. Filter then either sorts that subset or hands it to a filter info.
 * Between calls the state keeps the scroll position, the sort choice and the checked filter
 * indexes.
 */
namespace BraleZo.ReversiD.Main.Models {

	using System;
	using System.Collections.Generic;
	using BraleZo.ReversiD.Main.Helpers;
	using BraleZo.ReversiD.Models;

	public abstract class AbstractCardBoxState : ICardBoxState {
		public AbstractCardBoxState() {
			// ResetScrollY restores this same start value.
			this.ScrollY = Single.MaxValue;
		}

		public float ScrollY {
			get;
			set;
		}

		public ICardSortInfo CardSortInfo {
			get;
			set;
		}

		public List<List<Int32>> CheckedFilterIndexList {
			get;
			private set;
		}

		public void ResetScrollY() {
			this.ScrollY = Single.MaxValue;
		}

		public void SetCheckedFilterList(List<List<Int32>> list) {
			this.CheckedFilterIndexList = list;
		}

		/// <summary>
		/// When CardSortInfo is set, the new sort is written into it before sorting, so the choice
		/// is kept for later calls.
		/// </summary>
		public List<ImmutableCardModel> Sort(CardSort newCardSort, List<ImmutableCardModel> targetCardList) {
			if (this.CardSortInfo != null) {
				this.CardSortInfo.CardSort = newCardSort;
			}

			CardSort cardSort = this.CardSortInfo == null ? newCardSort : this.CardSortInfo.CardSort;
			return CardSortHelper.Sort(targetCardList, cardSort);
		}

		public List<ImmutableCardModel> Filter(CardSort cardSort, CardFilterInfoList filterInfo, List<ImmutableCardModel> allCardlist) {
			List<ImmutableCardModel> targetList = this.GetDisplayableCardList(allCardlist);

			if (filterInfo == null) {
				return this.Sort(cardSort, targetList);
			}

			// When filter info is present, sorting is left to filterInfo.Filter and CardSortInfo
			// is not updated.
			return filterInfo.Filter(targetList, cardSort);
		}

		protected abstract List<ImmutableCardModel> GetDisplayableCardList(List<ImmutableCardModel> cards);
	}
}
