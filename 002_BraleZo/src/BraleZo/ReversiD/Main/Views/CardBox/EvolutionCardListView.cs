/*
 * Lists evolution candidates in a vertically scrolling table, one status cell per entry, below a
 * header message clip. The table pulls its cell count, cell rectangles and cells through three
 * delegates set in AddTableView; cells are created or reused there and filled from the entry at
 * their index. Taps on a card or a cell are reported upward as that entry's index. The constructor
 * computes the scaled cell rect before AddChildren because AddTableView uses it to size the
 * content.
 */
using System.Collections.Generic;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;
using pumpkin.display;
using UnityEngine;
using System;
namespace BraleZo.ReversiD.Main.Views.CardBox
{
	/**
	 * 進化カードリスト表示
	 */
	public class EvolutionCardListView : AppDisplayObjectContainer
	{
		#region Variables
		/// <summary>
		/// Called with the entry index when a whole cell is tapped.
		/// </summary>
		protected Action<int> mCellSelectCallback;
		/// <summary>
		/// Called with the entry index and whether the card touch was a long touch.
		/// </summary>
		protected Action<int, bool> mCardSelectCallback;
		private List<ImmutableEvolutionCardModel> mCardList;
		private Rect mContentRect;
		/// <summary>
		/// One shared rect; DelegateCellRect overwrites its y and returns it, and since Rect is a
		/// struct each caller gets its own copy.
		/// </summary>
		private Rect mCellPerRect;
		private float mResizedScale;
		/// <summary>
		/// Top of the first cell, just below the header text; set in AddTableView before any cell
		/// rect is asked for.
		/// </summary>
		private float mStartCellY;
		private MovieClip mHeaderText_mc;
		private TableView mTableView_mc;
		#endregion
		#region UnityCallback
		public EvolutionCardListView(List<ImmutableEvolutionCardModel> cardList, Action<int> cellSelectCallback, Action<int, bool> cardSelectCallback)
		{
			mCardList = cardList;
			mCellSelectCallback = cellSelectCallback;
			mCardSelectCallback = cardSelectCallback;

			mContentRect = LayoutUtils.RECT_EXCLUDE_TAB_NAV_BAR;
			mResizedScale = LayoutUtils.SCALE_X_EXCLUDE_TAB_NAV_BAR;
			mCellPerRect = EvolutionCardStatusCell.CELL_RECT;
			// Example: a 900x200 cell rect, scale 1 and content width 1024 give width 900, height
			// 250 with the 50 gap, and x 62.
			mCellPerRect.width = mCellPerRect.width * mResizedScale;
			mCellPerRect.height = (mCellPerRect.height + 50f)* mResizedScale;
			mCellPerRect.x = (mContentRect.width - mCellPerRect.width) * 0.5f;
			AddChildren();
			Layout();
		}
		
		public override void Destroy()
		{
			RemoveTable();
			base.Destroy();
		}
		#endregion
		#region Private Method
		private int DelegateNumOfCells()
		{
			return mCardList.Count;
		}

		private Rect DelegateCellRect(int index)
		{
			// Cells are stacked from mStartCellY: with start 300 and height 250, index 2 begins at
			// 800.
			mCellPerRect.y = index * mCellPerRect.height + mStartCellY;
			return mCellPerRect;
		}

		private DisplayObject DelegateCreateCell(int index, object reuseCell)
		{
			EvolutionCardStatusCell cell = null;
			// A fresh cell is made when the table has none to reuse; otherwise the recycled cell
			// is refilled.
			if (reuseCell == null)
			{
				cell = CreateCell();
			}
			else
			{
				cell = reuseCell as EvolutionCardStatusCell;
			}
			// The index is updated on every create or reuse so the tap callbacks report the entry
			// now shown.
			cell.Index = index;
			var item = mCardList[index];
			cell.Update(item.EvoType, item.Card);

			return cell;
		}
		protected override void Layout()
		{
			base.Layout();
		}
		protected virtual EvolutionCardStatusCell CreateCell()
		{
			// The lambdas read sender.Index at tap time, so a recycled cell reports its current
			// entry.
			var cell = new EvolutionCardStatusCell(null, (EvolutionCardStatusCell sender, bool isLongTouch) => { mCardSelectCallback(sender.Index, isLongTouch); }, (ITableCell sender) => { mCellSelectCallback(sender.Index); });
			Scale(cell, mResizedScale);
			return cell;
		}
		private void AddChildren()
		{
			AddAsset(null);
			AddTableView();
		}
		private void AddTableView()
		{
			mTableView_mc = new TableView(
				mContentRect.width,
				mContentRect.height, 
				30f * mResizedScale, 
				30f * mResizedScale,
				0
			);
			mTableView_mc.x = mContentRect.x;
			mTableView_mc.y = mContentRect.y;
			mTableView_mc.DelegateNumOfCells = DelegateNumOfCells;
			mTableView_mc.DelegateCellRect = DelegateCellRect;
			mTableView_mc.DelegateCreateCell = DelegateCreateCell;
			mAsset_mc.addChild(mTableView_mc);
			
			mHeaderText_mc = LinkageSWF.CreateMovieClip(LinkageSWF.CARD_EVOLVE, "MessageSelect");
			mTableView_mc.ScrollView.addChild(mHeaderText_mc);
			mHeaderText_mc.width = mHeaderText_mc.width * mResizedScale;
			// With the clip at its natural scale, setting the width makes scaleX equal the resized
			// scale, so multiplying the height by it keeps the proportions.
			mHeaderText_mc.height = mHeaderText_mc.scaleX * mHeaderText_mc.height;			
			
			mHeaderText_mc.x = (mContentRect.width - mHeaderText_mc.width) * 0.5f;
			mHeaderText_mc.y = 60f * mResizedScale;
			mStartCellY = mHeaderText_mc.y + mHeaderText_mc.height + 100f * mResizedScale;
			var s = mTableView_mc.ContentSize;
			// The content height is the bottom of the last cell; for an empty list the index is
			// -1, which gives exactly mStartCellY.
			s.y = DelegateCellRect(mCardList.Count - 1).yMax;
			mTableView_mc.ContentSize = s;
			mTableView_mc.ReloadVisibleCells();
		}
		private void RemoveTable()
		{
			if (mTableView_mc != null)
			{
				mTableView_mc.Destroy();
				mAsset_mc.removeChild(mTableView_mc);
				mTableView_mc = null;
			}
		}
		#endregion
	}
}
