/*
 * Shows a tabbed, scrollable list of evolution items. A four-tab TabView picks which list in the
 * item box model feeds a TableView, and tapping a cell passes that item to the callback given at
 * construction. The constructor scales the cell size, builds the tabs, lays them out, then calls
 * Update(0) to show the first tab. The table gets its row count, row rects and cells through the
 * three Delegate methods. All three read the shared mTabIndex, so a tab switch through Update
 * changes every answer the table gets.
 */
using pumpkin.display;
using pumpkin.events;
using UnityEngine;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.UIControls;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;
using System;

namespace BraleZo.ReversiD.Main.Views.CardBox
{
    public class EvolutionBoxView : AppDisplayObjectContainer
    {
        public const int NUM_OF_TABS = 4;

        private Action<ImmutableEvolutionItemModel> mSelectedCallback;

        private MutableEvolutionItemBoxListModel mItemBox;

        /// <summary>
        /// Scale taken from the layout helper; it sizes the cells, the tab view and the table's
        /// side paddings alike.
        /// </summary>
        private float mResizedScale;
        /// <summary>
        /// One shared Rect for every row: its size is the cell rect times mResizedScale (e.g.
        /// height 100 at scale 0.8 gives 80), x is set once in AddTableView, and y is overwritten
        /// by each DelegateCellRect call.
        /// </summary>
        private Rect mRectPerCell;

        private int mTabIndex;

        private TableView mTableView_mc;
        private TabView mTab_mc;

        public EvolutionBoxView(MutableEvolutionItemBoxListModel itemBox, Action<ImmutableEvolutionItemModel> selectedCallback)
        {
            mItemBox = itemBox;
            mSelectedCallback = selectedCallback;

            mResizedScale = LayoutUtils.SCALE_X_EXCLUDE_TAB_NAV_BAR;
            mRectPerCell = EvolutionItemCell.CELL_RECT;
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

        public void Reload()
        {
            // Refreshes visible cells and then recomputes content height from the last row's
            // bottom edge: 5 items at row height 80 give index 4, y 320, yMax 400; an empty list
            // gives index -1, y -80, yMax 0.
            mTableView_mc.ReloadVisibleCells();
            Vector2 newContentSize = mTableView_mc.ContentSize;
            newContentSize.y = DelegateCellRect(mItemBox[mTabIndex].Count - 1).yMax;
            mTableView_mc.ContentSize = newContentSize;
        }

        private int DelegateNumOfCells()
        {
            return mItemBox[mTabIndex].Count;
        }

        private Rect DelegateCellRect(int index)
        {
            // Rows stack with no gap (y = index * height), and because this writes the shared
            // field, the caller gets a copy of the Rect while the field keeps the last index asked
            // for.
            mRectPerCell.y = index * mRectPerCell.height;
            return mRectPerCell;
        }

        /// <summary>
        /// New cells get a tap handler that looks up the item by sender.Index in the current tab at
        /// tap time, so a reused cell whose Index has changed still reports its current item; only
        /// new cells are scaled, reused ones keep their scale.
        /// </summary>
        private DisplayObject DelegateCreateCell(int index, object reuseCell)
        {
            EvolutionItemCell cell = null;
            if (reuseCell == null) {
                cell = new EvolutionItemCell(delegate(ITableCell sender) {
                    mSelectedCallback((ImmutableEvolutionItemModel)mItemBox[mTabIndex][sender.Index]);
                });
                Scale(cell, mResizedScale);
            } else {
                cell = reuseCell as EvolutionItemCell;
            }
            cell.Index = index;
            cell.Update(mItemBox[mTabIndex][index]);
            return cell;
        }

        protected override void Layout()
        {
            var rectExcludeTabNavBar = LayoutUtils.RECT_EXCLUDE_TAB_NAV_BAR;
            Scale(mTab_mc, mResizedScale);
            // Centres the tab bar horizontally over the content area that excludes the nav bar,
            // then drops it 20 units scaled by its own scale.
            mTab_mc.x = (LayoutUtils.STAGE_W - rectExcludeTabNavBar.width) * 0.5f;
            mTab_mc.y = rectExcludeTabNavBar.y + 20f * mTab_mc.scaleX;
            base.Layout();
        }

        private void AddChildren()
        {
            AddAsset(null);
            AddTabView();
        }

        private void AddTabView()
        {
            var tab_mc = LinkageSWF.CreateMovieClip(LinkageSWF.EVO_ITEM_BOX, "EvolutionBoxTab");
            // Every tab change goes through Update, which stores the index, resets scrolling and
            // reloads the table.
            mTab_mc = new TabView(tab_mc, NUM_OF_TABS, delegate(TabView sender, int index) {
                Update(index);
            });
            mAsset_mc.addChild(mTab_mc);
        }

        private void AddTableView()
        {
            // Any previous table is destroyed first, so at most one table is attached at a time.
            RemoveTableView();

            // The table's area starts 25 scaled units above the tab view's bottom edge, so the two
            // overlap slightly.
            var tabLowerPosition = mTab_mc.y + mTab_mc.height - 25f * mResizedScale;
            var rectOfContent = LayoutUtils.CalculateContentRect(tabLowerPosition, LayoutUtils.TAB_BAR_H);

            mTableView_mc = new TableView(rectOfContent.width, rectOfContent.height,
                30f * mResizedScale, 30f * mResizedScale, 0f);
            mTableView_mc.MaskEnabled = true;
            mTableView_mc.x = rectOfContent.x;
            mTableView_mc.y = rectOfContent.y;

            mTableView_mc.DelegateNumOfCells = DelegateNumOfCells;
            mTableView_mc.DelegateCellRect = DelegateCellRect;
            mTableView_mc.DelegateCreateCell = DelegateCreateCell;

            // Inserted at index 0 so the tab view, added earlier, draws on top of the overlapping
            // strip.
            mAsset_mc.addChildAt(mTableView_mc, 0);

            // Centres every row inside the table once its width is known: content width 600 and
            // cell width 480 give x 60.
            mRectPerCell.x = (rectOfContent.width - mRectPerCell.width) * 0.5f;
        }

        private void RemoveTableView()
        {
            if (mTableView_mc != null) {
                mTableView_mc.Destroy();
                mAsset_mc.removeChild(mTableView_mc);
                mTableView_mc = null;
            }
        }

        private void Update(int index)
        {
            // The index is stored before the table is touched because the cell delegates read it
            // during the reload below.
            mTabIndex = index;
            mTab_mc.Update(mTabIndex);

            if (mTableView_mc == null) {
                AddTableView();
            }

            Vector2 newContentSize = mTableView_mc.ContentSize;
            newContentSize.y = DelegateCellRect(mItemBox[mTabIndex].Count - 1).yMax;
            mTableView_mc.ContentSize = newContentSize;
            // Each tab switch scrolls back to the top padding rather than keeping the previous
            // tab's position.
            mTableView_mc.ScrollY = mTableView_mc.PaddingTop;
            mTableView_mc.ReloadVisibleCells();
        }
    }
}
