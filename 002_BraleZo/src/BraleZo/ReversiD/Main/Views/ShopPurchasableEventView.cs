/*
 * Lists purchasable shop events in a scrollable table, or shows a centered no-event label when the
 * list is null or empty. The constructor only prepares the scale and the asset; nothing appears
 * until the owner calls BuildTable with a list. Rows vary in height, so DelegateCellRect sums the
 * heights of all earlier rows rather than multiplying. Rebuilding the table carries over the
 * previous scroll position. Tapping a cell passes its event model to the callback.
 */
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;
using pumpkin.display;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BraleZo.ReversiD.Main.Views
{
    public class ShopPurchasableEventView : AppDisplayObjectContainer
    {
        private Action<MutableShopItemEventModel> mSelectedEventCallback;
        /// <summary>
        /// Null until BuildTable runs; all of the delegates index into it.
        /// </summary>
        private List<MutableShopItemEventModel> mPurcasableEventList;
        private float mResizedScale;
        private Rect mRectPerCell;
        private TableView mTableView_mc;

        public ShopPurchasableEventView(Action<MutableShopItemEventModel> selectEventCallback) : base()
        {
            mSelectedEventCallback = selectEventCallback;
            mResizedScale = LayoutUtils.SCALE_X_EXCLUDE_TAB_NAV_BAR;
            mRectPerCell = ShopEventCell.CELL_RECT;
            mRectPerCell.width *= mResizedScale;
            mRectPerCell.height *= mResizedScale;
            AddChildren();
            Layout();
        }

        public override void Destroy()
        {
            RemoveTableView();
            base.Destroy();
        }

        /// <summary>
        /// Each call replaces the list and rebuilds whichever view fits it.
        /// </summary>
        public void BuildTable(List<MutableShopItemEventModel> eventList)
        {
            mPurcasableEventList = eventList;
            if (mPurcasableEventList == null || mPurcasableEventList.Count == 0)
            {
                AddNoEventView();
            }
            else
            {
                AddTableView();
            }
        }

        protected override void Layout()
        {
            base.Layout();
        }

        protected void AddChildren()
        {
            AddAsset();
        }

        private void AddNoEventView()
        {
            // Removes any existing table so the label is not drawn over rows.
            RemoveTableView();
            Rect rect = LayoutUtils.RECT_EXCLUDE_PROFILE_HEADER_NAV_BAR;
            MovieClip noEvent_mc = LinkageSWF.CreateMovieClip(LinkageSWF.SHOP, "NoEventLabel");
            // Scaled by LayoutUtils.SCALE_X rather than mResizedScale.
            noEvent_mc.scaleX = noEvent_mc.scaleY = LayoutUtils.SCALE_X;
            mAsset_mc.addChild(noEvent_mc);
            noEvent_mc.x = (rect.width - noEvent_mc.width) * 0.5f + rect.x;
            // Centered horizontally in the rect. Vertically it takes 0.49 of the free space, which
            // puts it just above center.
            noEvent_mc.y = (rect.height - noEvent_mc.height) * 0.49f + rect.y;
        }

        private void AddTableView()
        {
            // The scroll position is captured before the old table is destroyed. On the first
            // build there is no table, and float.MaxValue is passed on instead.
            float currnetScrollY = mTableView_mc != null ? mTableView_mc.ScrollY : float.MaxValue;
            RemoveTableView();

            Rect contentRect_rect = LayoutUtils.RECT_EXCLUDE_PROFILE_HEADER_NAV_BAR;
            mTableView_mc = new TableView(contentRect_rect.width, contentRect_rect.height, 30 * mResizedScale, 30 * mResizedScale);
            mTableView_mc.DelegateCellRect = DelegateCellRect;
            mTableView_mc.DelegateNumOfCells = DelegateNumOfCells;
            mTableView_mc.DelegateCreateCell = DelegateCreateCell;
            mTableView_mc.x = contentRect_rect.x;
            mTableView_mc.y = contentRect_rect.y;
            mAsset_mc.addChildAt(mTableView_mc, 0);

            // Centers the cells horizontally within the table width.
            mRectPerCell.x = (contentRect_rect.width - mRectPerCell.width) * 0.5f;
            Vector2 mContentSize_size = mTableView_mc.ContentSize;
            if (mPurcasableEventList.Count > 0)
            {
                int lastIndex = mPurcasableEventList.Count - 1;
                // The content height is the last row's y plus its own height. For rows 200, 260
                // and 200 high, the last row sits at y 460, so the content is 660.
                mContentSize_size.y = DelegateCellRect(lastIndex).y + GetCellHeight(lastIndex);
            }
            else
            {
                mContentSize_size.y = 0f;
            }
            mTableView_mc.ContentSize = mContentSize_size;
            // Set after ContentSize so the restored scroll applies to the new content extent.
            mTableView_mc.ScrollY = currnetScrollY;
            mTableView_mc.ReloadVisibleCells();
        }

        private void RemoveTableView()
        {
            if (mTableView_mc != null)
            {
                mTableView_mc.Destroy();
                mAsset_mc.removeChild(mTableView_mc);
                mTableView_mc = null;
            }
        }

        // Table View Delegate 
        private int DelegateNumOfCells()
        {
            return mPurcasableEventList.Count;
        }

        // Table View Delegate 
        private Rect DelegateCellRect(int index)
        {
            float y = 0;
            // Sums the heights of rows 0 to index - 1, so index 0 gives y 0. For rows 200 and 260
            // high, index 2 gives 460. Each call costs time linear in the index.
            for (int i = 1; i <= index; i++)
            {
                y += GetCellHeight(i - 1);
            }
            mRectPerCell.y = y;
            return mRectPerCell;
        }

        // 残りがある場合とない場合で高さが違うのでその高さを使う
        private float GetCellHeight(int index)
        {
            float height = 0f;
            // Only a RemainCount of exactly -1 gets the base height; any other value, including 0,
            // adds ShopEventCell.TRADABLE_COUNT_HEIGHT.
            if (mPurcasableEventList[index].RemainCount == -1)
            {
                height = mRectPerCell.height;
            }
            else
            {
                height = mRectPerCell.height + ShopEventCell.TRADABLE_COUNT_HEIGHT;
            }
            return height;
        }

        // Table View Delegate 
        private DisplayObject DelegateCreateCell(int index, object reuseCell)
        {
            ShopEventCell cell_mc = null;
            // A null reuseCell means a new cell is built and scaled once; recycled cells keep
            // their scale.
            if (reuseCell == null)
            {
                cell_mc = new ShopEventCell((sender) =>
                {
                    // The row is read from sender.Index at tap time, so a recycled cell reports
                    // its current event.
                    mSelectedEventCallback(mPurcasableEventList[sender.Index]);
                });
                Scale(cell_mc, mResizedScale);
            }
            else
            {
                cell_mc = reuseCell as ShopEventCell;
            }
            cell_mc.Index = index;
            cell_mc.Update(mPurcasableEventList[index]);
            return cell_mc;
        }
    }
}
