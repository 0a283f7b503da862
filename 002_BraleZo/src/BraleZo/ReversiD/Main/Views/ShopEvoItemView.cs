/*
 * Shows a tabbed, scrollable list of evolution items, with cells built as ShopType.REVERSE_COIN
 * shop cells. The constructor scales the template cell rect, builds the four-tab strip, lays it
 * out and then selects tab 0. Each tab selection goes through Update, which records mTabIndex and
 * rebuilds the TableView from scratch. The table's three delegates then read mItemBox[mTabIndex]
 * to count, place and fill cells. mRectPerCell is shared mutable state: its x is set once the
 * table width is known, and its y is overwritten on every DelegateCellRect call. Tapping a cell
 * passes that cell's item to the selected callback.
 */
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.UIControls;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;
using pumpkin.display;
using System;
using UnityEngine;

namespace BraleZo.ReversiD.Main.Views
{
    public class ShopEvoItemView : AppDisplayObjectContainer
    {
        private Action<ImmutableEvolutionItemModel> mSelectedCallback;
        private MutableEvolutionItemBoxListModel mItemBox;
        /// <summary>
        /// Scale applied to the cell size, to each new cell and to the tab strip.
        /// </summary>
        private float mResizedScale;
        /// <summary>
        /// Template cell rect: width and height are fixed after the constructor, while x and y are
        /// rewritten before each use.
        /// </summary>
        private Rect mRectPerCell;
        /// <summary>
        /// Selects which inner list of mItemBox the table shows.
        /// </summary>
        private int mTabIndex;
        private TableView mTableView_mc;
        private TabView mTab_mc;

        /// <summary>
        /// The call order matters: Layout needs mTab_mc from AddChildren, and Update(0) builds the
        /// table from the tab's laid-out y and height.
        /// </summary>
        public ShopEvoItemView(MutableEvolutionItemBoxListModel itemBox, Action<ImmutableEvolutionItemModel> selectedCallback) : base()
        {
            mItemBox = itemBox;
            mSelectedCallback = selectedCallback;
            mResizedScale = LayoutUtils.SCALE_X_EXCLUDE_TAB_NAV_BAR;
            mRectPerCell = ShopItemCell.EVO_CELL_RECT;
            mRectPerCell.width *= mResizedScale;
            mRectPerCell.height *= mResizedScale;
            AddChildren();
            Layout();
            Update(0);
        }

        public override void Destroy()
        {
            RemoveTableView();
            base.Destroy();
        }

        /// <summary>
        /// Swaps the model without rebuilding the table, so the scroll position is kept. The
        /// content height becomes the last cell's yMax: for 5 items 200 high, that is 4 * 200 + 200
        /// = 1000.
        /// </summary>
        public void Reload(MutableEvolutionItemBoxListModel itemBox)
        {
            mItemBox = itemBox;
            mTableView_mc.ReloadVisibleCells();
            Vector2 mContentSize_size = mTableView_mc.ContentSize;
            mContentSize_size.y = DelegateCellRect(mItemBox[mTabIndex].Count - 1).yMax;
            mTableView_mc.ContentSize = mContentSize_size;
        }

        // Table View Delegate 
        private int DelegateNumOfCells()
        {
            return mItemBox[mTabIndex].Count;
        }

        // Table View Delegate 
        private Rect DelegateCellRect(int index)
        {
            // Cells have a uniform height and stack from y = 0, so index 3 with height 150 sits at
            // y 450. Rect is a struct, so the caller gets a copy.
            mRectPerCell.y = index * mRectPerCell.height;
            return mRectPerCell;
        }

        // Table View Delegate 
        private DisplayObject DelegateCreateCell(int index, object reuseCell)
        {
            ShopItemCell cell_mc = null;
            // A null reuseCell means the table has no spare cell, so a new one is built. Otherwise
            // the recycled one is rebound.
            if (reuseCell == null)
            {
                cell_mc = new ShopItemCell(ShopType.REVERSE_COIN, (sender) =>
                {
                    // sender.Index and mTabIndex are read at tap time, so a recycled cell reports
                    // its current row in the current tab.
                    mSelectedCallback(mItemBox[mTabIndex][sender.Index]);
                });
                // Only new cells are scaled, because recycled cells already carry the scale.
                Scale(cell_mc, mResizedScale);
            }
            else
            {
                cell_mc = reuseCell as ShopItemCell;
            }
            // Index must be set before the tap callback can fire for this row.
            cell_mc.Index = index;
            cell_mc.Update(mItemBox[mTabIndex][index]);
            return cell_mc;
        }

        protected override void Layout()
        {
            Rect rect = LayoutUtils.RECT_EXCLUDE_PROFILE_HEADER_NAV_BAR;
            Scale(mTab_mc, mResizedScale);
            // Offsets the tab by half the horizontal gap between the stage and the content rect,
            // then places it 20 units, scaled by the tab's own scale, below the rect's top.
            mTab_mc.x = (LayoutUtils.STAGE_W - rect.width) * 0.5f;
            mTab_mc.y = rect.y + (20 * mTab_mc.scaleX);
            base.Layout();
        }

        private void AddChildren()
        {
            AddAsset();
            AddTabView();
        }

        private void AddTabView()
        {
            MovieClip container_mc = LinkageSWF.CreateMovieClip(LinkageSWF.EVO_ITEM_BOX, "EvolutionBoxTab");
            // Four tabs; choosing one rebuilds the table for that index.
            mTab_mc = new TabView(container_mc, 4, (sender, index) =>
            {
                Update(index);
            });
            mAsset_mc.addChild(mTab_mc);
        }

        private void AddTableView()
        {
            // Each tab switch replaces the whole table, so the old one is destroyed first.
            RemoveTableView();

            // The table's top starts 25 scaled units above the tab's bottom edge, so the two
            // overlap slightly.
            float locationHeight = mTab_mc.y + mTab_mc.height - (25 * mResizedScale);
            Rect contentRect_rect = LayoutUtils.CalculateContentRect(locationHeight, LayoutUtils.TAB_BAR_H);
            mTableView_mc = new TableView(contentRect_rect.width, contentRect_rect.height, 30 * mResizedScale, 30 * mResizedScale);
            mTableView_mc.MaskEnabled = true;
            mTableView_mc.x = contentRect_rect.x;
            mTableView_mc.y = contentRect_rect.y;
            mTableView_mc.DelegateNumOfCells = DelegateNumOfCells;
            mTableView_mc.DelegateCellRect = DelegateCellRect;
            mTableView_mc.DelegateCreateCell = DelegateCreateCell;
            // Inserted at index 0 so the table is drawn behind the tab strip.
            mAsset_mc.addChildAt(mTableView_mc, 0);

            // Centers the cells horizontally within the table width.
            mRectPerCell.x = (contentRect_rect.width - mRectPerCell.width) * 0.5f;
            Vector2 mContentSize_size = mTableView_mc.ContentSize;
            // An empty tab gives a content height of 0 rather than asking for the rect of index
            // -1.
            if (mItemBox[mTabIndex].Count > 0)
            {
                mContentSize_size.y = DelegateCellRect(mItemBox[mTabIndex].Count - 1).yMax;
            }
            else
            {
                mContentSize_size.y = 0f;
            }
            mTableView_mc.ContentSize = mContentSize_size;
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

        private void Update(int index)
        {
            mTabIndex = index;
            mTab_mc.Update(mTabIndex);
            AddTableView();
        }
    }
}
