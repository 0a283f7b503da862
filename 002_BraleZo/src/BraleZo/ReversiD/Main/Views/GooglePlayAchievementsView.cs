/*
 * Lists achievements in a scrolling TableView that fills the area outside the tab and navigation
 * bars. The constructor first works out that area and a scaled cell rect that is centered
 * horizontally, and then builds the table. The table pulls its data through three callbacks: the
 * cell count, the rect for an index, and the creation or reuse of a cell. ReloadTable sets the
 * content height from the last cell's rect before it refreshes the visible cells. Destroy tears
 * down the table before it drops the list.
 */
using UnityEngine;
using pumpkin.display;
using BraleZo.ReversiD.Views;
using BraleZo.ReversiD.Utils;
using System.Collections.Generic;

namespace BraleZo.ReversiD.Main.Views
{
	public class GooglePlayAchievementsView : AppDisplayObjectContainer
	{
		private List<GPAchievement> mAchievementList;
		
		const float DEFAULT_CELL_OFFSET_TOP		= 30;
		
		protected float mResizedScale;
		private Rect mContentRect;
		/// <summary>
		/// This rect is shared and changed on every call: DelegateCellRect overwrites its y, and
		/// because Rect is a struct each caller gets its own copy.
		/// </summary>
		private Rect mCellPerRect;
		
		private TableView mTableView_mc;

		/// <summary>The object that shows this view, as UIControl keeps it.</summary>
		public object Delegate { get; set; }
		
		
		public GooglePlayAchievementsView
			(List<GPAchievement> achievementList)
		{

			mAchievementList = achievementList;
			
			// テーブルフレームサイズ計算
			mContentRect = LayoutUtils.RECT_EXCLUDE_TAB_NAV_BAR;
			mResizedScale = LayoutUtils.SCALE_X_EXCLUDE_TAB_NAV_BAR;
			
			// 表示アイテムのサイズ計算
			mCellPerRect = GooglePlayAchievementCell.CELL_RECT;
			mCellPerRect.width *= LayoutUtils.SCALE_X_EXCLUDE_TAB_NAV_BAR; ;
			mCellPerRect.height *= LayoutUtils.SCALE_X_EXCLUDE_TAB_NAV_BAR; ;
			// The cell is centered inside the content width. For example, a content width of 640
			// and a cell width of 600 give x = 20.
			mCellPerRect.x = ( mContentRect.width - mCellPerRect.width )* 0.5f;
			
			AddChildren();
			Layout();
		}
		
		public override void Destroy()
		{
			RemoveTable();
			
			mAchievementList = null;
			
			base.Destroy();
		}
		
		/// <summary>
		/// Rebuilds the content height from the current list and redraws the visible cells.
		/// </summary>
		public void Remove( ulong userId )
		{
			ReloadTable();
		}
		
		public int DelegateNumOfCells()
		{
			return mAchievementList.Count;
		}
		
		public Rect DelegateCellRect( int index )
		{
			// Cells stack with no gap. With a height of 100, index 3 gives y = 300.
			mCellPerRect.y = index * mCellPerRect.height;
			
			return mCellPerRect;
		}
		
		public DisplayObject DelegateCreateCell( int index, object reuseCell )
		{
			GooglePlayAchievementCell cell = null;
			
			// 指定indexのcellインスタンスを生成
			if( reuseCell == null )
			{
				cell = CreateAchievementCell();
			}
			else
			{
				// The table hands back a recycled cell, which gets rebound to the new index
				// instead of being built again.
				cell = reuseCell as GooglePlayAchievementCell;
			}
			
			cell.Index = index;
			
			// 指定indexのサブアイテム情報を取得してcellを更新
			GPAchievement com = mAchievementList[ index ];
			cell.Update( com );
			
			return cell;
		}
		
		protected virtual GooglePlayAchievementCell CreateAchievementCell()
		{
			var cell = new GooglePlayAchievementCell();
			// New cells get the same scale factor as mCellPerRect, so each drawn cell matches its
			// rect.
			Scale( cell, mResizedScale );
			return cell;
		}
		
		
		//-------------------------------------------------------
		// Private Function
		//-------------------------------------------------------
		
		/// <summary>
		/// 直接アタッチされている子要素の追加
		/// </summary>
		private void AddChildren()
		{
			AddAsset();
			AddTableView();
		}
		
		/// <summary>
		/// テーブルビュー
		/// </summary>
		private void AddTableView()
		{
			mTableView_mc = new TableView
				(mContentRect.width, 
					mContentRect.height, 
					DEFAULT_CELL_OFFSET_TOP * mResizedScale,
					30.0f * mResizedScale,
					0.0f );
			
			mTableView_mc.x = mContentRect.x;
			mTableView_mc.y = mContentRect.y;
			
			// テーブル更新処理
			mTableView_mc.DelegateNumOfCells = DelegateNumOfCells;
			mTableView_mc.DelegateCellRect = DelegateCellRect;
			mTableView_mc.DelegateCreateCell = DelegateCreateCell;
			
			mAsset_mc.addChild( mTableView_mc );
			
			ReloadTable();
		}
		
		private void ReloadTable()
		{
			Vector2 contentSize;
			
			contentSize = mTableView_mc.ContentSize;
			// The content height is the bottom of the last cell. Five items of height 100 give 400
			// + 100 = 500. An empty list uses index -1, so y = -100 and yMax = 0.
			contentSize.y = DelegateCellRect( mAchievementList.Count - 1 ).yMax;
			mTableView_mc.ContentSize = contentSize;
			
			mTableView_mc.ReloadVisibleCells();
		}
		
		/// <summary>
		/// テーブルビューの解放
		/// </summary>
		private void RemoveTable()
		{
			if( mTableView_mc != null )
			{
				mTableView_mc.Destroy();
				// The view is destroyed before it is detached and nulled, and the null check makes
				// a second call do nothing.
				mAsset_mc.removeChild( mTableView_mc );
				mTableView_mc = null;
			}
		}
		
		
	}
}
