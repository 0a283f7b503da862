/*
 * Radio menu of deck-assist costs: each cost in the given list becomes a row titled with the
 * number, checked when it equals the active cost and enabled only when it does not exceed the
 * user's MaxCost. Selecting a row stores its cost in ActiveCost; reset sets it to 0 and unchecks
 * every row before the base reset reloads the table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Main.Views;
using pumpkin.display;

namespace BraleZo.ReversiD.Main.Controllers
{
	/// <summary>
	/// デッキアシストの、コストの設定するためのコントローラ
	/// </summary>
	public class DeckAssistCostMenuViewController : RadioButtonMenuViewController
	{
		public int ActiveCost { get; private set; }

		List<int> mList;

		public DeckAssistCostMenuViewController(DisplayObjectContainer container_mc, List<int> costList, int activeCost) : base(container_mc)
		{
			Title = "デッキアシスト";
			mList = costList;
			ActiveCost = activeCost;
			// Built after ActiveCost is set, because CreateInfo compares each cost with it to
			// pre-check the matching row.
			SelectMenuInfoList = CreateSelectMenuList();
			FooterType = SelectMenuFooterType.RESET_COMPLETE;
		}

		protected override void OnSelectMenuCell(SelectMenuCell cell)
		{
			// Cell index equals list index, because the rows were built from mList in order.
			ActiveCost = mList[cell.Index];
			base.OnSelectMenuCell(cell);
		}

		protected override void OnSelectReset()
		{
			ActiveCost = 0;
			UncheckAll();
			base.OnSelectReset();
		}

		protected override DisplayObject CreateTitleIconAt(int index)
		{
			var cost = mList[index];
			return SelectMenuIconFactory.CostBy(cost);
		}

		protected override MovieClip CreateRightIconButtonAtIndex(int index)
		{
			return null;
		}

		private List<ISelectMenuInfo> CreateSelectMenuList()
		{
			var sampleList = mList.Select<int, RadioButtonInfo>(cost =>
			{
				var info = CreateInfo(cost);
				return info;
			}).Cast<ISelectMenuInfo>().ToList();
			return sampleList;
		}

		private RadioButtonInfo CreateInfo(int cost)
		{
			var info = new RadioButtonInfo(cost.ToString(), false);
			// Example: with costs 10, 20 and 30 and an active cost of 20, only the second row
			// starts checked.
			info.Checked = ActiveCost == cost;
			info.ButtonEnabled = UserManager.Instance.User.MaxCost >= cost;
			return info;
		}
	}
}
