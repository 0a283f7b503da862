/*
 * Shows event battle areas as a vertical scrolling list of banner cells, one per model, or a
 * centered empty-state text when the list is null or empty. The constructor sizes a template cell
 * rect and builds either the table or the text. The table pulls its cell count, cell frames and
 * cell content through three delegates bound to this instance. A tapped cell reports its row index
 * through the callback given at construction. A timer runs every 3 seconds and tells each visible
 * cell to show its next message, then schedules itself again until Destroy stops it.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using pumpkin.display;

using BraleZo.ReversiD;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Main.Helpers;

namespace BraleZo.ReversiD.Main.Views.Battle
{
    public class EventAreaListView : AppDisplayObjectContainer
    {
        protected Action<int> mSelectedCallback;
        protected float mResizedScale;

        private List<ImmutableBattleAreaModel> mEventList;
        private Rect mContentRect;
        private Rect mRectPerCell;
        private TableView mTableView_mc;
        private MovieClip mEmptyText_mc;
        private bool mRequiredDairyColosseumLiliaIcon;
        private Routine2 mRotationCellMessageTask;

        public EventAreaListView(List<ImmutableBattleAreaModel> eventList, Action<int> selectedCallback)
        {
            mEventList = eventList;
            mSelectedCallback = selectedCallback;
            mContentRect = LayoutUtils.RECT_EXCLUDE_PROFILE_HEADER_NAV_BAR;
            mResizedScale = LayoutUtils.SCALE_X_EXCLUDE_TAB_NAV_BAR;
            // Width and height are both multiplied by the same X scale, so the cell keeps its
            // aspect ratio.
            mRectPerCell = BannerEventCell.CELL_RECT;
            mRectPerCell.width = mRectPerCell.width * LayoutUtils.SCALE_X_EXCLUDE_TAB_NAV_BAR;
            mRectPerCell.height = mRectPerCell.height * LayoutUtils.SCALE_X_EXCLUDE_TAB_NAV_BAR;
            // Centers the cell horizontally in the content area; for example, a content width of
            // 1000 and a scaled cell width of 800 give x = 100.
            mRectPerCell.x = (mContentRect.width - mRectPerCell.width) * 0.5f;
            // Read once here; each cell binding reuses this flag instead of querying again.
            mRequiredDairyColosseumLiliaIcon = LiliaNavHelper.RequiredLiliaIconAt(LiliaStatusBit.DAIRY_COLOSSEUM);
            AddChildren();
            Layout();
            // Starts even in the empty state, but UpdateCellMessages returns without rescheduling
            // when there is no table, so the timer stops after its first tick.
            StartRotationCellMessages();
        }

        public override void Destroy()
        {
            // The table is torn down before the callbacks and list are cleared.
            RemoveTable();
            mEventList = null;
            mSelectedCallback = null;
            StopRotationCellMessage();
            base.Destroy();
        }

        public void ScrollTo(float toY)
        {
            if (mTableView_mc != null)
            {
                this.mTableView_mc.ScrollY = toY;
            }
        }

        public float ScrollY
        {
            // Reports 0 in the empty state, where no table exists.
            get { return mTableView_mc == null ? 0 : mTableView_mc.ScrollY; }
        }

        private int DelegateNumOfCells()
        {
            return mEventList.Count;
        }

        /// <summary>
        /// Writes the row's y into the shared template and returns it; Rect is a struct, so callers
        /// get a copy. For example, index 2 with a height of 200 gives y = 400.
        /// </summary>
        private Rect DelegateCellRect(int index)
        {
            mRectPerCell.y = index * mRectPerCell.height;
            return mRectPerCell;
        }

        /// <summary>
        /// New cells get the tap callback and the scale once; reused cells keep both. The index,
        /// content and icon state are rewritten on every call because a reused cell may last have
        /// shown another row.
        /// </summary>
        private DisplayObject DelegateCreateCell(int index, object reuseCell)
        {
            BannerEventCell cell = null;
            if (reuseCell == null)
            {
                cell = new BannerEventCell(delegate(ITableCell sender){
                    // Reads the index last assigned to the cell, so a reused cell reports its
                    // current row.
                    this.mSelectedCallback.Invoke(sender.Index);
                });
                Scale(cell, mResizedScale);
            }
            else
            {
                cell = reuseCell as BannerEventCell;
            }
            cell.Index = index;
            ImmutableBattleAreaModel areaInfo = mEventList[index];
            cell.Update(areaInfo);

            // The icon shows only when the global flag is set and this particular area is a dairy
            // colosseum.
            bool requiredLiliaIcon = false;
            if (mRequiredDairyColosseumLiliaIcon)
            {
                requiredLiliaIcon = areaInfo.IsDairyColosseum;
            }
            cell.LiliaIconEnabled = requiredLiliaIcon;

            return cell;
        }

        protected override void Layout()
        {
            base.Layout();
            // Only the empty state has this text; it is scaled like the cells and centered in the
            // content rect.
            if (mEmptyText_mc != null)
            {
                Scale(mEmptyText_mc, mResizedScale);
                mEmptyText_mc.x = mContentRect.center.x;
                mEmptyText_mc.y = mContentRect.center.y;
            }
        }

        private void AddChildren()
        {
            AddAsset();
            if (mEventList == null || mEventList.Count  == 0)
            {
                AddEmptyText();
            }
            else
            {
                AddTableView();
            }
        }

        private void AddEmptyText()
        {
            mEmptyText_mc = LinkageSWF.CreateMovieClip(LinkageSWF.BATTLE_COMMON, "EventEmptyText");
            mAsset_mc.addChild(mEmptyText_mc);
        }

        private void AddTableView()
        {
            mTableView_mc = new TableView(mContentRect.width, mContentRect.height, 30f * mResizedScale, 30f * mResizedScale);
            mTableView_mc.x = mContentRect.x;
            mTableView_mc.y = mContentRect.y;
            mTableView_mc.DelegateNumOfCells = DelegateNumOfCells;
            mTableView_mc.DelegateCellRect = DelegateCellRect;
            mTableView_mc.DelegateCreateCell = DelegateCreateCell;
            mAsset_mc.addChild(mTableView_mc);
            // Runs after all three delegates are assigned, because ReloadTable calls into them.
            ReloadTable();
        }

        private void ReloadTable()
        {
            Vector2 size = mTableView_mc.ContentSize;
            // The content height is the bottom of the last row; for example, 5 rows of 200 give
            // 1000. This is reached only from AddTableView, where the list has at least one entry.
            size.y = DelegateCellRect(mEventList.Count - 1).yMax;
            mTableView_mc.ContentSize = size;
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

        private void StartRotationCellMessages()
        {
            // Stopping first keeps a single pending task. Each task waits once and then fires
            // once; it repeats only because UpdateCellMessages calls back into this method.
            StopRotationCellMessage();
            mRotationCellMessageTask = Routine2.Serial(new System.Collections.IEnumerator[]{
                Routine2.Wait(3f),
                Routine2.Func(delegate(){
                    UpdateCellMessages();
                })
            });
            UnityUtils.StartCoroutine(mRotationCellMessageTask);
        }

        private void UpdateCellMessages()
        {
            if (mTableView_mc == null)
            {
                return;
            }
            mTableView_mc.VisibleCells.ForEach(delegate(DisplayObject cell)
            {
                (cell as BannerEventCell).ShowNextMessageIfExists();
            });
            // Reschedules the next rotation 3 seconds from now.
            StartRotationCellMessages();
        }

        private void StopRotationCellMessage()
        {
            UnityUtils.StopCoroutine(mRotationCellMessageTask);
        }
    }
}
