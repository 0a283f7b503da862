/*
 * Shows a vertically scrolling list of cells of type T inside a TableView, with an optional
 * placeholder clip shown when the list is empty. Callers set the area with UpdateTableRect, which
 * measures one T, scales it by content width / 1024 and builds the table. They then set the count
 * with UpdateCellCount, which sizes the table content from the last cell rect. The table pulls the
 * count, each cell rect and each cell through the private Delegate methods, and cells are built or
 * reused in DelegateCreateCell and filled by the caller's update delegate. Header children added
 * with AddScrollViewChild push the cell start down through mStartCellY.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using pumpkin.display;
using pumpkin.events;

using UnityEngine;

namespace BraleZo.ReversiD.Views {
	public class ListView<T> : AppDisplayObjectContainer where T : AbstractCell, new () {

		/// <summary>
		/// Null until UpdateTableRect builds it; most members do nothing while it is null.
		/// </summary>
		private TableView mTableView_mc;
		private MovieClip mEmpty_mc;

		private Rect  mContentRect;
		private float mResizedScale;
		/// <summary>
		/// Holds the scaled size and centred x of one cell; DelegateCellRect overwrites its y on
		/// each call and returns a copy, since Rect is a struct.
		/// </summary>
		private Rect  mRectPerCell;

		private int   mCellCount;
		/// <summary>
		/// Y where the first cell starts, below any children added by AddScrollViewChild; AddTable
		/// resets it to 0.
		/// </summary>
		private float mStartCellY;
		/// <summary>
		/// Last seen IsMinScrollY, so OnScroll fires the callback once per entry into that state
		/// rather than on every scroll event.
		/// </summary>
		private bool  mWasMinScrollY;

		private bool mMaskEnabled;
		private bool mScrollBarHidden;

		private Func<T>   mDelegateCreateNewCell;
		private Action<T> mDelegateUpdateCell;

		public Action mScrollToBottomCallback;

		public ListView ( MovieClip empty_mc, Func<T> delegateCreateNewCell, Action<T> delegateUpdateCell, Action scrollToBottomCallback = null ) {

			mDelegateCreateNewCell  = delegateCreateNewCell;
			mDelegateUpdateCell     = delegateUpdateCell;
			mScrollToBottomCallback = scrollToBottomCallback;

			// AddAsset runs first because AddEmpty and AddTable add their clips to mAsset_mc.
			AddAsset( null );

			mEmpty_mc = empty_mc;
			if ( mEmpty_mc != null ) {
				AddEmpty();
			}
		}

		public void ScrollToTop () {
			ScrollY = float.MaxValue;
		}

		public void StopScroll () {
			// Writes the current offset back through the setter; before a table exists it does
			// nothing.
			ScrollY = ScrollY;
		}

		public float ScrollY {
			get {
				if ( mTableView_mc == null ) {
					// With no table the getter reports float.MaxValue, the same value ScrollToTop
					// assigns.
					return float.MaxValue;
				}
				return mTableView_mc.ScrollY;
			}
			set {
				if ( mTableView_mc == null ) {
					return;
				}
				mTableView_mc.ScrollY = value;
			}
		}

		public bool MaskEnabled {
			get {
				return mMaskEnabled;
			}
			set {
				// Kept in a field so a value set before the table exists is applied when AddTable
				// builds it.
				mMaskEnabled = value;
				if ( mTableView_mc != null ) {
					mTableView_mc.MaskEnabled = mMaskEnabled;
				}
			}
		}

		public bool ScrollBarHidden {
			get {
				return mScrollBarHidden;
			}
			set {
				mScrollBarHidden = value;
				if ( mTableView_mc != null ) {
					mTableView_mc.ScrollBarHidden = mScrollBarHidden;
				}
			}
		}

		public List<T> VisibleCells {
			get {
				// Builds a new list on each read, casting each visible cell to T.
				return mTableView_mc.VisibleCells.Cast<T>().ToList();
			}
		}

		public override void Destroy () {

			RemoveEmpty();
			RemoveTable();

			mDelegateCreateNewCell  = null;
			mDelegateUpdateCell     = null;
			mScrollToBottomCallback = null;

			base.Destroy();
		}

		public void UpdateTableRect ( Rect contentRect,
			float cellHeightOffset = 0,
			float paddingTop       = 0,
			float paddingBottom    = 0,
			float paddingLeft      = 0 ) {

			// A repeat call with the same rect keeps the current table, so changed offsets or
			// paddings have no effect until the rect changes.
			if ( mTableView_mc != null && mContentRect == contentRect ) {
				return;
			}
			mContentRect  = contentRect;
			// Example: a content width of 512 gives a scale of 0.5.
			mResizedScale = mContentRect.width / 1024f;
			
			// A throwaway T is made only to read its rect, then destroyed.
			var instance = new T();
			mRectPerCell = instance.GetRect();
			instance.Destroy();

			mRectPerCell.width *= mResizedScale;
			mRectPerCell.height += cellHeightOffset;
			// The offset is added before scaling: height 100, offset 20 and scale 0.5 give 60.
			mRectPerCell.height *= mResizedScale;
			// Centres the cell: content width 512 and scaled cell width 450 give x = 31.
			mRectPerCell.x = ( mContentRect.width - mRectPerCell.width ) * 0.5f;

			// Rebuilds the table, dropping any children added with AddScrollViewChild to the old
			// one and setting the cell start back to 0.
			AddTable( paddingTop, paddingBottom, paddingLeft );

			if ( mEmpty_mc != null ) {
				Scale( mEmpty_mc, mResizedScale );
				mEmpty_mc.x = mContentRect.center.x;
				mEmpty_mc.y = mContentRect.center.y;
			}
		}

		public void UpdateCellCount ( int cellCount ) {
			mCellCount = cellCount;

			// Before UpdateTableRect only the count is stored and no content size is set, so call
			// this after the table exists and again after adding scroll view children.
			if ( mTableView_mc != null ) {
				var size = mTableView_mc.ContentSize;
				// Content height is the bottom of the last cell: 3 cells 60 high from a start of
				// 40 end at 40 + 2 × 60 + 60 = 220; with 0 cells, index -1 gives a yMax equal to
				// the start.
				size.y = this.DelegateCellRect ( mCellCount - 1 ).yMax;
				mTableView_mc.ContentSize = size;
				mTableView_mc.ReloadVisibleCells();
			}

			if ( mEmpty_mc != null ) {
				mEmpty_mc.visible = ( cellCount == 0 );
			}
		}

		public void AddScrollViewChild ( DisplayObject child, float paddingTop, float paddingBottom ) {
			if ( mTableView_mc == null ) {
				UnityEngine.Debug.LogWarning( "このメソッドはテーブル生成後に呼んでください" );
				return;
			}
			mTableView_mc.ScrollView.addChild( child );
			Scale( child, mResizedScale );
			child.x   = ( mContentRect.width - child.width ) * .5f;
			// Stacks children downward: with scale 0.5, paddingTop 20 and a start of 0 the child
			// sits at 10; with a scaled height of 100 and paddingBottom 20 the next start is 120.
			child.y   = mStartCellY + paddingTop * mResizedScale;
			mStartCellY = child.y + child.height + paddingBottom * mResizedScale;
		}

		public void ReloadVisibleCells () {
			if ( mTableView_mc == null ) {
				return;
			}

			mTableView_mc.ReloadVisibleCells();
		}

		public List<T> GetVisibleCells () {

			return mTableView_mc.VisibleCells.Cast<T>().ToList();
		}


		/// <summary>
		/// Creates a fresh table with paddings multiplied by the scale, reapplies the stored mask
		/// and scroll bar flags, and wires the data delegates and scroll callback to this list.
		/// </summary>
		private void AddTable ( float paddingTop, float paddingBottom, float paddingLeft ) {
			RemoveTable();
			mStartCellY = 0;

			mTableView_mc = new TableView( mContentRect.width, mContentRect.height, paddingTop * mResizedScale, paddingBottom * mResizedScale, paddingLeft * mResizedScale );
			mTableView_mc.MaskEnabled = mMaskEnabled;
			mTableView_mc.ScrollBarHidden = mScrollBarHidden;
			mTableView_mc.x = mContentRect.x;
			mTableView_mc.y = mContentRect.y;
			mTableView_mc.DelegateNumOfCells  = this.DelegateNumOfCells;
			mTableView_mc.DelegateCellRect    = this.DelegateCellRect;
			mTableView_mc.DelegateCreateCell  = this.DelegateCreateCell;
			mTableView_mc.ScrollCallback      = this.OnScroll;

			mAsset_mc.addChild( mTableView_mc );
		}

		private void RemoveTable () {
			if ( mTableView_mc != null ) {
				mTableView_mc.Destroy();
				mAsset_mc.removeChild( mTableView_mc );
				mTableView_mc = null;
			}
		}

		private void AddEmpty () {
			mEmpty_mc.mouseEnabled = false;
			mEmpty_mc.visible = false;
			mAsset_mc.addChild( mEmpty_mc );
		}

		/// <summary>
		/// Removes the placeholder from the asset but does not call Destroy on it.
		/// </summary>
		private void RemoveEmpty () {
			if ( mEmpty_mc != null ) {
				mAsset_mc.removeChild( mEmpty_mc );
				mEmpty_mc = null;
			}
		}

		private int DelegateNumOfCells () {
			return mCellCount;
		}

		private Rect DelegateCellRect ( int index ) {
			// Cell y = index × scaled height + start, e.g. index 2, height 60 and start 40 give
			// 160.
			mRectPerCell.y = ( index * mRectPerCell.height ) + mStartCellY;
			return mRectPerCell;
		}

		private DisplayObject DelegateCreateCell ( int index, object reuseCell ) {
			var cell = ( T )null;
			if ( reuseCell == null ) {
				// Only new cells are scaled; a reused cell already had the scale applied when it
				// was created.
				cell = mDelegateCreateNewCell();
				Scale( cell, mResizedScale );
			} else {
				cell = reuseCell as T;
			}
			// Index is set before the update delegate runs so the delegate can read which item to
			// show.
			cell.Index = index;
			mDelegateUpdateCell( cell );

			return ( cell );
		}

		private void OnScroll ( float scrollY ) {
			// Fires only on the change from not-at-min to at-min, and only if a callback was
			// given.
			if(!mWasMinScrollY && mTableView_mc.IsMinScrollY && mScrollToBottomCallback != null) {
				mScrollToBottomCallback();
			}
			mWasMinScrollY = mTableView_mc.IsMinScrollY;
		}
	}
}
