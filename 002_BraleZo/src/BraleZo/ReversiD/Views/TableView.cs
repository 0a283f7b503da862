/*
 * A virtualised list built on ScrollView. The owner supplies three delegates: a cell count, a rect
 * per index, and a create-or-configure function. Only cells whose rect overlaps the visible window
 * are shown. Cells that leave the window are hidden and passed back to DelegateCreateCell as its
 * second argument for reuse. ReloadVisibleCells sizes the window and drops the cached rects and
 * must run after the delegates are set or the data changes. OnScroll re-runs UpdateVisibleItems on
 * every scroll. mCells keeps each cell ever created, so Destroy can release them.
 */
using System;
using System.Collections.Generic;
using UniLinq;

using UnityEngine;
using pumpkin.display;
using BraleZo.ReversiD.Common;

namespace BraleZo.ReversiD.Views {

    public class TableView : ScrollView {

        protected List<DisplayObject> mCells;
        protected List<DisplayObject> mReuseCells;
        /// <summary>
        /// Maps each currently visible index to its cell. A null value marks an index found visible
        /// but not yet given a cell during an update.
        /// </summary>
        protected Dictionary<int, DisplayObject> mVisibleCells;
        protected List<int> mTempVisibleCellIndexes;
        /// <summary>
        /// Rects are cached per index until the next ReloadVisibleCells, so DelegateCellRect runs
        /// once per index per reload.
        /// </summary>
        protected Dictionary<int, Rect> mCachedCellRects;
        /// <summary>
        /// The visible window in content coordinates; it has no size until ReloadVisibleCells sets
        /// it from MaskRect.
        /// </summary>
        protected Rect mScrollRect = new Rect();

        public TableView(float clipW, float clipH, float paddingTop = 0, float paddingBottom = 0, float paddingLeft = 0)
        : base(clipW, clipH, paddingTop, paddingBottom, paddingLeft) {

            mCells = new List<DisplayObject>();
            mReuseCells = new List<DisplayObject>();
            mVisibleCells = new Dictionary<int, DisplayObject>();
            mTempVisibleCellIndexes = new List<int>();
            mCachedCellRects = new Dictionary<int, Rect>();

            StartIndex = 0;
        }

        public override void Destroy() {

            // Only cells that are AppDisplayObjectContainer get Destroy called; other display
            // objects are just dropped.
            mCells.ForEach((asset) => {
                var dcontainer = asset as AppDisplayObjectContainer;
                if (dcontainer != null) dcontainer.Destroy();
            });

            mCells = null;
            mReuseCells = null;
            mVisibleCells = null;
            mTempVisibleCellIndexes = null;
            mCachedCellRects = null;

            DelegateNumOfCells = null;
            DelegateCellRect = null;
            DelegateCreateCell = null;

            base.Destroy();
        }

        public Func<int> DelegateNumOfCells { get; set; }
        public Func<int, Rect> DelegateCellRect { get; set; }
        public Func<int, DisplayObject, DisplayObject> DelegateCreateCell { get; set; }

        public DisplayObjectContainer ScrollView {
            get { return mScroll_mc; }
        }

        public int StartIndex { get; set; }

        public void ReloadVisibleCells() {

            if (DelegateNumOfCells == null) return;

            mScrollRect = new Rect(0, 0, MaskRect.width, MaskRect.height);

            // Hides the old cells and forgets their indexes, so UpdateVisibleItems assigns and
            // positions every cell afresh with the new rects.
            foreach (var cell in mVisibleCells.Values) {
                cell.visible = false;
            }

            mVisibleCells.Clear();
            mCachedCellRects.Clear();

            UpdateVisibleItems();
        }

        /// <summary>
        /// 現在表示しているCell.
        /// </summary>
        public List<DisplayObject> VisibleCells {
            get {
                // Builds a new list each call, so callers can hold it while the table changes.
                var dict = new List<DisplayObject>();
                foreach (var cell in mVisibleCells.Values) {
                    dict.Add(cell);
                }
                return dict;
            }
        }

        public DisplayObject CellAtIndex(int index) {
            if (mVisibleCells.ContainsKey(index)) {
                return mVisibleCells[index];
            }
            return null;
        }

        public int GetIndex(DisplayObject cell) {
            // Linear search over visible cells only; a hidden or reused cell gives -1.
            foreach (var index in mVisibleCells.Keys) {
                if (mVisibleCells[index] == cell) return index;
            }
            return -1;
        }

        /// <summary>
        /// 作成済みのセル.
        /// </summary>
        public List<DisplayObject> Cells {
            get { return mCells; }
        }

        /**
         * @brief セルの作成
         */
        protected DisplayObject CreateCell(int index) {

            DisplayObject cell = null;
            var isReused = false;

            // Takes the oldest hidden cell. When none is free, the delegate receives null and must
            // build a new cell.
            if (mReuseCells.Count > 0) {
                cell = mReuseCells[0];
                mReuseCells.RemoveAt(0);
                isReused = true;
            }

            if (DelegateCreateCell != null) {
                cell = DelegateCreateCell(index, cell);
            }

            // Reused cells are already children and already in mCells. New ones go to child index
            // 0, behind the existing cells.
            if (!isReused) {
                mScroll_mc.addChildAt(cell, 0);
                mCells.Add(cell);
            }

            if (!cell.visible) cell.visible = true;

            return cell;
        }

        protected Rect GetCellRect(int index) {
            if (mCachedCellRects.ContainsKey(index)) return mCachedCellRects[index];

            // Without a delegate, an empty rect is cached and the index never overlaps the window.
            var rect = DelegateCellRect != null ? DelegateCellRect(index) : new Rect();
            mCachedCellRects[index] = rect;
            return rect;
        }

        protected void UpdateVisibleItems() {

            mTempVisibleCellIndexes.Clear();
            // The reuse pool is rebuilt from scratch on each pass below.
            mReuseCells.Clear();
            // Content moves up as the scroll container's y goes negative. For example, y = -300
            // puts the window top at 300 in content coordinates.
            mScrollRect.y = -mScroll_mc.y; // 座標移動

            if (DelegateNumOfCells == null) return;

            var numOfCells = DelegateNumOfCells();
            // After the first overlapping cell, the first non-overlapping one ends the loop, so
            // cells must be laid out in increasing position order. Example: window 300 to 800 and
            // rows 100 tall at y = i*100. Rect.Overlaps needs strict overlap, so indices 3 to 7
            // are visible and index 8 (800 to 900) stops the loop.
            var isBroken = false;

            for (var i = StartIndex; i < numOfCells; i++) {

                var cellRect = GetCellRect(i);

                if (mScrollRect.Overlaps(cellRect)) {

                    mTempVisibleCellIndexes.Add(i);

                    if (!mVisibleCells.ContainsKey(i)) {
                        mVisibleCells[i] = null;
                    }
                    isBroken = true;
                } else {
                    if (mVisibleCells.ContainsKey(i)) {
                        mVisibleCells[i].visible = false;
                        mVisibleCells.Remove(i);
                    }
                    if (isBroken) {
                        break;
                    }
                }
            }

            // Drops visible entries the loop never reached, such as indices past the break point.
            mVisibleCells.Keys.ToList().ForEach((index) => {
                if (!mTempVisibleCellIndexes.Contains(index)) {
                    mVisibleCells.Remove(index);
                }
            });

            // Any created cell not mapped to a visible index is hidden and becomes available to
            // CreateCell in this same pass.
            mCells.ForEach((cell) => {
                if (!mVisibleCells.ContainsValue(cell)) {
                    cell.visible = false;
                    mReuseCells.Add(cell);
                }
            });

            mTempVisibleCellIndexes.ForEach((i) => {

                var cell = mVisibleCells[i];

                // Fills the null placeholders, reusing freed cells first. Cells that were already
                // visible keep their instance and are only repositioned.
                if (cell == null) {
                    cell = CreateCell(i);
                    mVisibleCells[i] = cell;
                }

                var rect = GetCellRect(i);

                cell.x = rect.x;
                cell.y = rect.y;
            });
        }

        protected override void OnScroll() {
            base.OnScroll();
            UpdateVisibleItems();
        }

        void Dump() {
        }
    }
}
