/*
 * Shows a scrolling list of opponents the player can request a match with, and a footer with back
 * and search buttons. When the list is null or empty it also shows an empty-state clip. The
 * constructor builds the footer and the empty clip and lays them out, then builds the table,
 * because the table needs the content rect and resize scale that Layout computes. The table pulls
 * its cell count, cell rects and cells through the three Delegate methods, which read the shared
 * opponent list and the shared scaled cell rect. Cell taps and footer taps go out through the
 * callbacks passed to the constructor.
 */
using System;
using UnityEngine;
using pumpkin.display;
using BraleZo.ReversiD.Views;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.UIControls;
using BraleZo.ReversiD.Utils;

namespace BraleZo.ReversiD.Main.Views.PvPBattle
{
	/// <summary>
	/// 対戦をリクエストすることが可能なプレイヤーの一覧を表示します。
	/// </summary>
	public class OpponentListView : AppDisplayObjectContainer
	{
		
		#region Fields
		/// <summary>
		/// Receives the tapped cell's row index and a flag that tells the cell's two actions apart.
		/// </summary>
		protected Action<int,bool> mSelectedCallback;
		protected Action mBackCallback;
		protected Action mSearchCallback;
		
		private PvPReadyType mPvPReadyType;
		private ImmutablePvPBattleOpponentListModel mOpponentList;
		private Rect mContentRect;
		private float mResizeScale;
		private Rect mCellPerRect;
		
		private UIShiftDownButton mCancelButton;
		private UIShiftDownButton mSearchButton;
		private TableView mTableView_mc;
		private MovieClip mEmpty_mc;
		private MovieClip mFooter_mc;
		
		#endregion
		
		public OpponentListView(PvPReadyType pvpReadyType, ImmutablePvPBattleOpponentListModel list, Action<int,bool> selectedCallback, Action backCallback, Action searchCallback)
		{
			mPvPReadyType = pvpReadyType;
			mOpponentList = list;
			mSelectedCallback = selectedCallback;
			mBackCallback = backCallback;
			mSearchCallback = searchCallback;
			AddChildren();
			Layout();
			
			AddTableView();
		}
		
		public override void Destroy()
		{
			base.Destroy();
			
			RemoveTable();
			mCancelButton.Destroy();
			mSearchButton.Destroy();
		}
		
		private int DelegateNumOfCells()
		{
			return mOpponentList.Count;
		}
		
		/// <summary>
		/// Rect is a struct, so this writes the row's y into the shared field and returns a copy.
		/// The x, width and height stay as AddTableView scaled them. With a scaled height of 150,
		/// index 3 gets y = 450.
		/// </summary>
		private Rect DelegateCellRect(int index)
		{
			mCellPerRect.y = index * mCellPerRect.height;
			return mCellPerRect;
		}
		
		/// <summary>
		/// When the table hands back a recycled cell, it is reused rather than rebuilt. Either way,
		/// the index and contents are reset for the requested row, so data from the row it showed
		/// before is overwritten.
		/// </summary>
		private DisplayObject DelegateCreateCell(int index, object reuseCell)
		{
			OpponentInviteCell cell = null;
			if (reuseCell == null) {
				cell = CreateCell();
			}
			else {
				cell = reuseCell as OpponentInviteCell;
			}
			cell.Index = index;
			cell.Update(mOpponentList[index]);
			return cell;
		}
		
		protected override void Layout()
		{
			base.Layout();
			//オポネントセル
			mCellPerRect = OpponentInviteCell.CELL_RECT;

			//コンテンツ領域算出と末尾の調整
			mContentRect = LayoutUtils.CalculateContentRect(LayoutUtils.NAV_BAR_H, LayoutUtils.PVP_READY_FOOTER_H);
			// The scale is relative to a 1024-wide design. A 2048-wide content area gives 2, which
			// also stretches the extra 20-unit bottom margin below to 40.
			mResizeScale = mContentRect.width / 1024f;
			mContentRect.height += 20f * mResizeScale;
			
			//フッター
			LayoutUtils.FitToStageWidth(mFooter_mc);
			// Pins the footer to the bottom of the stage.
			mFooter_mc.y = LayoutUtils.STAGE_H - mFooter_mc.height;
			
			//反応の無い時
			if (mEmpty_mc != null)
			{
				Scale(mEmpty_mc,mResizeScale);
				mEmpty_mc.x = LayoutUtils.STAGE_W * 0.5f;
				mEmpty_mc.y = LayoutUtils.STAGE_H * 0.5f;
			}
		}
		
		protected virtual OpponentInviteCell CreateCell()
		{
			// Both cell actions report the index read from the sending cell; only the flag
			// differs, true for the first handler and false for the second. Each cell is scaled to
			// match the content area.
			OpponentInviteCell c = new OpponentInviteCell(
				delegate(ITableCell sender) {
					mSelectedCallback((sender as OpponentInviteCell).Index,true);
				},
				delegate(ITableCell sender) {
					mSelectedCallback((sender as OpponentInviteCell).Index,false);
				});
			Scale(c,mResizeScale);
			return c;
		}
		
		private void AddChildren()
		{
			AddAsset();
			
			AddFooterButtons();
			
			AddEmptyIfZero();
		}
		
		private void AddFooterButtons()
		{
			mFooter_mc = LinkageSWF.CreateMovieClip(LinkageSWF.PVP_READY,"OpponentListViewFooter");
			mAsset_mc.addChild(mFooter_mc);
			
			MovieClip cancel = AsMovieClip(mFooter_mc,"back_btn");
			// The back button's frame is picked from the ready type's numeric value, so its look
			// follows the enum.
			cancel.gotoAndStop((int)mPvPReadyType);
			mCancelButton = new UIShiftDownButton(cancel,
				delegate(UIButton sender) {
					mBackCallback();
				});
			
			MovieClip search = AsMovieClip(mFooter_mc,"search_btn");
			mSearchButton = new UIShiftDownButton(search,
				delegate(UIButton sender) {
					mSearchCallback();
				});
		}
		
		private void AddEmptyIfZero()
		{
			// A null list takes the same empty-state path as an empty one. AddTableView then skips
			// a null list but still builds a table for an empty one.
			if (mOpponentList == null || mOpponentList.Count == 0)
			{
				switch (mPvPReadyType)
				{
				case PvPReadyType.FN:
					mEmpty_mc = LinkageSWF.CreateMovieClip(LinkageSWF.PVP_READY,"EmptyNearOpponents");
					break;
				default:
					mEmpty_mc = LinkageSWF.CreateMovieClip(LinkageSWF.PVP_READY,"EmptyOpponents");
					break;
				}
				mAsset_mc.addChild(mEmpty_mc);
			}
		}
		
		private void AddTableView()
		{
			if (mOpponentList == null)
				return;
			
			// The scale is applied after Layout has reset the rect from CELL_RECT and computed
			// mResizeScale. The x value centers every row horizontally within the content width.
			mCellPerRect.width *= mResizeScale;
			mCellPerRect.height *= mResizeScale;
			mCellPerRect.x = (mContentRect.width - mCellPerRect.width) * 0.5f;
			mTableView_mc = new TableView(mContentRect.width,mContentRect.height,
                30f * mResizeScale,
                30f * mResizeScale
                );
			mTableView_mc.x = mContentRect.x;
			mTableView_mc.y = mContentRect.y;
			mTableView_mc.DelegateNumOfCells = DelegateNumOfCells;
			mTableView_mc.DelegateCellRect = DelegateCellRect;
			mTableView_mc.DelegateCreateCell = DelegateCreateCell;
			// Inserting at index 0 puts the table beneath the footer and the empty clip, which
			// were added to the asset earlier.
			mAsset_mc.addChildAt(mTableView_mc,0);
			Vector2 size = mTableView_mc.ContentSize;
			// The content height is the bottom edge of the last row. With 4 rows of height 150
			// this is 3*150+150 = 600. With 0 rows, index -1 gives y = -150, so yMax = 0.
			size.y = DelegateCellRect(mOpponentList.Count - 1).yMax;
			mTableView_mc.ContentSize = size;
			mTableView_mc.ReloadVisibleCells();
		}
		
		private void RemoveTable()
		{
			// The null check lets this run when no table was built for a null list.
			if (mTableView_mc != null)
			{
				mTableView_mc.Destroy();
				mAsset_mc.removeChild(mTableView_mc);
				mTableView_mc = null;
			}
		}
	}
}
