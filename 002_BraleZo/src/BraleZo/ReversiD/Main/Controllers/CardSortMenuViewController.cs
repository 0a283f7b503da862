/*
 * Shows the card sort orders as a radio-button menu and tracks the chosen one. The constructor
 * turns CardSortList into one entry per sort, and only entries equal to ActiveCardSort start
 * checked. Selecting a cell stores the sort at that cell's index, and icons are looked up by index
 * too, so cell order must match CardSortList order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using pumpkin.display;

using BraleZo.ReversiD.Main.Helpers;
using BraleZo.ReversiD.Main.Models;

namespace BraleZo.ReversiD.Main.Controllers
{
	public class CardSortMenuViewController : RadioButtonMenuViewController
	{
		public List<CardSort> CardSortList { get; protected set; }
		public CardSort ActiveCardSort { get; protected set; }

		public CardSortMenuViewController (DisplayObjectContainer container_mc, List<CardSort> cardSortList, CardSort activeCardSort) : base(container_mc)
		{
			Title = "並び替え";
			CardSortList = cardSortList;
			ActiveCardSort = activeCardSort;
			// CreateList reads both CardSortList and ActiveCardSort, so these must be assigned
			// before this call.
			SelectMenuInfoList = CreateList();
			FooterType = SelectMenuFooterType.COMPLETE;
		}

		protected override void OnSelectMenuCell (Main.Views.SelectMenuCell cell)
		{
			// The sort is stored before the base handler runs, so the base class already sees the
			// new choice.
			ActiveCardSort = CardSortList[cell.Index];
			base.OnSelectMenuCell (cell);
		}

		protected override void OnSelectReset ()
		{
			base.OnSelectReset ();
		}

		protected override void OnSelectComplete ()
		{
			base.OnSelectComplete ();
		}

		protected override DisplayObject DelegateCreateCell (int index, object reuseCell)
		{
			return base.DelegateCreateCell (index, reuseCell);
		}

		protected override DisplayObject CreateTitleIconAt (int index)
		{
			return SelectMenuIconFactory.CardSortAt (CardSortList[index]);
		}

		List<ISelectMenuInfo> CreateList () 
		{
			return CardSortList.Select((sort) => {
				return CreateInfo(sort);
			}).Cast<ISelectMenuInfo>().ToList();
		}

		RadioButtonInfo CreateInfo (CardSort sort)
		{
			var title = CardSortHelper.GetSortTitle(sort);
			var info = new RadioButtonInfo(title);
			// Uses the == operator, so any sort equal to the active one is checked; with duplicate
			// entries, more than one box could start checked.
			info.Checked = (sort == ActiveCardSort);
			return info;
		}
	}
}
