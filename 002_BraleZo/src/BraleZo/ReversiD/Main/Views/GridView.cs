/*
 * Shows a scrolling grid of T cells with a fixed number of columns, sized so the content rect's
 * width maps to a 1024-unit design width. UpdateTableRect must run first: it computes the scale
 * and cell size and rebuilds the TableView. The table then pulls the cell count, each cell's rect
 * and its views through three private callbacks. Views come from the caller's DelegateCreateCell
 * and are refreshed by DelegateUpdateCell, and both must be set before cells appear.
 * UpdateCellCount resizes the content height and reloads the visible cells.
 */
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;
using System;
using pumpkin.display;
using UnityEngine;

namespace BraleZo.ReversiD.Main.Views
{
    public class GridView<T> : AppDisplayObjectContainer where T : DisplayObject, IGridCell, new()
    {
        private TableView mTableView_mc;
        private Rect mContentRect;
        private float mResizedScale;
        private Vector2 mCellSize;
        private int mCellCount;
        private int mMaxCol = 1;

        public GridView(int maxCol)
        {
            mMaxCol = maxCol;
            AddAsset(null);
        }

        public Func<T> DelegateCreateCell { get; set; }
        public Action<T> DelegateUpdateCell { get; set; }

        public override void Destroy()
        {
            DelegateCreateCell = null;
            DelegateUpdateCell = null;
            base.Destroy();
        }

        public void UpdateTableRect(Rect contentRect, float paddingTop = 0.0f, float paddingBottom = 0.0f, float paddingLeft = 0.0f)
        {
            // An unchanged rect keeps the existing table, even when the paddings differ.
            if (mTableView_mc != null && mContentRect == contentRect)
            {
                return;
            }
            mContentRect = contentRect;
            mResizedScale = mContentRect.width / 1024f;
            // A T is built here only to read its design CellSize. E.g. a 768-wide rect gives scale
            // 0.75, so a (200, 300) cell becomes (150, 225).
            mCellSize = new T().CellSize * mResizedScale;
            AddTable(paddingTop, paddingBottom, paddingLeft);
        }

        public void UpdateCellCount(int cellCount)
        {
            mCellCount = cellCount;
            if (mTableView_mc != null)
            {
                var size = mTableView_mc.ContentSize;
                // The height is the bottom of the last cell. E.g. 7 cells in 3 columns puts index
                // 6 in row 2, giving 3 cell heights. With no cells, index -1 yields a rect at the
                // origin, so the height is one cell.
                size.y = DelegateCellRect(mCellCount - 1).yMax;
                mTableView_mc.ContentSize = size;
                mTableView_mc.ReloadVisibleCells();
            }
        }

        public void ScrollToTop()
        {
            // Needs the table built by UpdateTableRect; before that the field is null.
            mTableView_mc.ScrollY = float.MaxValue;
        }

        private void AddTable(float paddingTop, float paddingBottom, float paddingLeft)
        {
            RemoveTable();
            mTableView_mc = new TableView(mContentRect.width, mContentRect.height
                , paddingTop * mResizedScale, paddingBottom * mResizedScale, paddingLeft * mResizedScale);
            mTableView_mc.MaskEnabled = true;
            mTableView_mc.x = mContentRect.x;
            mTableView_mc.y = mContentRect.y;
            mTableView_mc.DelegateNumOfCells = DelegateNumOfCells;
            mTableView_mc.DelegateCellRect = DelegateCellRect;
            mTableView_mc.DelegateCreateCell = DelegateAppearCell;
            mAsset_mc.addChild(mTableView_mc);
            // Applies the count stored before this table existed, or carried over from the
            // previous table.
            UpdateCellCount(mCellCount);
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

        private int DelegateNumOfCells()
        {
            return mCellCount;
        }

        private Rect DelegateCellRect(int index)
        {
            Rect rectangle = new Rect();
            rectangle.size = mCellSize;
            if (index < 0)
            {
                rectangle.position = Vector2.zero;
                return rectangle;
            }
            int col = index % mMaxCol;
            // E.g. index 7 with 3 columns gives column 1, row 2.
            int row = Mathf.FloorToInt(index / mMaxCol);
            rectangle.position = new Vector2(col * mCellSize.x, row * mCellSize.y);
            return rectangle;
        }


        /// <summary>
        /// デレゲーター登録メソッド
        /// ScrollViewのセルのコンテンツを再利用する時に呼ばれる
        /// MovieClipで返すと再利用されなくなる
        /// </summary>
        private DisplayObject DelegateAppearCell(int index, System.Object reuseCell)
        {
            T view = null;
            if (reuseCell == null)
            {
                // New views are scaled once here; reused views already carry that scale.
                view = DelegateCreateCell();
                Scale(view, mResizedScale);
            }
            else
            {
                view = reuseCell as T;
            }
            // The index is set before the update callback so that the callback can read which item
            // to show.
            view.Index = index;
            DelegateUpdateCell(view);
            return view;
        }
    }
}
