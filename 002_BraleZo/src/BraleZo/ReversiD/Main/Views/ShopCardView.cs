/*
 * Lists purchasable cards for a shop in a scrolling TableView below a card box header with filter
 * and sort controls. BuildTable takes the card list and either shows an empty-state label or
 * rebuilds the table, then updates the header's sort and filter highlight. The table pulls its
 * rows through three delegates: row count, row rect and cell factory. Row heights vary per card.
 * Purchase and card taps report the row index to the constructor's callbacks, while filter and
 * sort taps go to the public callback fields.
 */
namespace BraleZo.ReversiD.Main.Views
{
    using pumpkin.display;
    using pumpkin.events;
    using pumpkin.utils;
    using System;
    using BraleZo.ReversiD.Assets;
    using BraleZo.ReversiD.Common;
    using BraleZo.ReversiD.Main.Models;
    using BraleZo.ReversiD.UIControls;
    using BraleZo.ReversiD.Utils;
    using BraleZo.ReversiD.Views;
    using UnityEngine;
    using System.Collections.Generic;

    public class ShopCardView : AppDisplayObjectContainer
    {
        public ShopCardView(ShopType shopType, Action<int> selectPurchaseCallback, Action<int> selectCardCallback)
        {
            this.mShopType = shopType;
            this.mSelectPurchaseCallback = selectPurchaseCallback;
            this.mSelectCardCallback = selectCardCallback;

            // The per-cell rect is the ShopItemCell design rect scaled by the tab-bar content
            // scale. Its x and y are filled in later by AddTableView and DelegateCellRect.
            this.mResizedScale = LayoutUtils.SCALE_X_EXCLUDE_TAB_NAV_BAR;
            this.mRectPerCell = ShopItemCell.CELL_RECT;
            this.mRectPerCell.width *= this.mResizedScale;
            this.mRectPerCell.height *= this.mResizedScale;

            this.AddChildren();
            this.Layout();
        }

        public CardSort CurrentCardSort
        {
            get { return this.mHeader_mc.CardSort; }
        }

        public override void Destroy()
        {
            this.RemoveTableView();
            this.mHeader_mc.Destroy();
            this.SelectFilterCallback = null;
            this.SelectSortCallback = null;
            base.Destroy();
        }

        public void BuildTable(bool resetScrollPotision, List<IShopCard> cardList, bool isFiltered, CardSort sort = CardSort.RARITY)
        {
            // A null or empty list shows the no-card label, and any other list rebuilds the table.
            // The list is kept by reference and read later by the delegates.
            this.mPurcasableList = cardList;
            if (this.mPurcasableList == null || this.mPurcasableList.Count < 1)
            {
                this.AddNoCardView();
            }
            else
            {
                this.AddTableView(resetScrollPotision);
            }

            this.mHeader_mc.CardSort = sort;
            this.mHeader_mc.HighlightFilter(isFiltered);
        }

        public Action SelectSortCallback;
        public Action SelectFilterCallback;

        protected override void Layout()
        {
            base.Layout();
            Scale(this.mHeader_mc, LayoutUtils.SCALE_X);
            // The header sits just below the nav bar and profile header, overlapping them by one
            // unit.
            this.mHeader_mc.y = LayoutUtils.NAV_BAR_H + LayoutUtils.PROFILE_HEADER_H - 1f;
        }

        protected virtual void AddChildren()
        {
            AddAsset(null);
            this.AddHeader();
        }

        private void AddHeader()
        {
            this.mHeader_mc = new CardBoxHeader(() =>
            {
                if (this.SelectFilterCallback != null)
                {
                    this.SelectFilterCallback();
                }
            }, () =>
            {
                if (this.SelectSortCallback != null)
                {
                    this.SelectSortCallback();
                }
            });
            this.mAsset_mc.addChild(this.mHeader_mc);
            this.mHeader_mc.PossessionCardHidden = false;
        }

        private void AddNoCardView()
        {
            this.RemoveTableView();
            this.RemoveNoCardView();
            // The free area starts at the header's bottom edge, not counting its shadow, and ends
            // above the tab bar. The label is centred within it.
            var top_y = this.mHeader_mc.y + mHeader_mc.HeightExludeShadow;
            var rect = LayoutUtils.CalculateContentRect(top_y, LayoutUtils.TAB_BAR_H);

            this.mEmpty_mc = LinkageSWF.CreateMovieClip(LinkageSWF.SHOP, "NoCardLabel");
            this.mAsset_mc.addChild(this.mEmpty_mc);
            this.mEmpty_mc.scaleX = this.mEmpty_mc.scaleY = LayoutUtils.SCALE_X;
            this.mEmpty_mc.x = (LayoutUtils.STAGE_W - this.mEmpty_mc.width) * 0.5f;
            this.mEmpty_mc.y = rect.y + (rect.height - this.mEmpty_mc.height) * 0.5f;
        }

        private void RemoveNoCardView()
        {
            if (this.mEmpty_mc != null)
            {
                this.mAsset_mc.removeChild(this.mEmpty_mc);
                this.mEmpty_mc = null;
            }
        }

        private void AddTableView(bool resetScrollPosition)
        {
            // The old scroll offset is kept only when resetScrollPotision is false and a table
            // already exists; otherwise float.MaxValue is handed to ScrollY. It must be read
            // before RemoveTableView destroys the old table.
            float top_scrollY = !resetScrollPosition && this.mTableView_mc != null ? this.mTableView_mc.ScrollY : float.MaxValue;

            this.RemoveNoCardView();
            this.RemoveTableView();
            var top_y = this.mHeader_mc.y + mHeader_mc.HeightExludeShadow;
            var rect = LayoutUtils.CalculateContentRect(top_y, LayoutUtils.TAB_BAR_H);
            this.mTableView_mc = new TableView(rect.width, rect.height, 30f * this.mResizedScale, 30f * this.mResizedScale, 0f);
            this.mTableView_mc.DelegateCellRect = this.DelegateCellRect;
            this.mTableView_mc.DelegateNumOfCells = this.DelegateNumOfCells;
            this.mTableView_mc.DelegateCreateCell = this.DelegateCreateCell;
            this.mTableView_mc.x = rect.x;
            this.mTableView_mc.y = rect.y;
            // Inserted at index 0 so the table sits behind the header, which was added to
            // mAsset_mc earlier.
            this.mAsset_mc.addChildAt(this.mTableView_mc, 0);

            // Cells are centred horizontally within the table width.
            this.mRectPerCell.x = (rect.width - this.mRectPerCell.width) * 0.5f;
            var contentSize = this.mTableView_mc.ContentSize;
            if (mPurcasableList.Count > 0)
            {
                var lastIndex = mPurcasableList.Count - 1;
                var rectLast = this.DelegateCellRect(lastIndex);
                // Content height is the last row's top plus its own height. With row heights 200,
                // 240 and 200, the last row starts at 440 and the content is 640 tall.
                contentSize.y = rectLast.y + GetCellHeight(lastIndex);
            }
            else
            {
                contentSize.y = 0f;
            }
            this.mTableView_mc.ContentSize = contentSize;

            // ScrollY is applied only after ContentSize is set, and the visible rows are loaded
            // after that.
            this.mTableView_mc.ScrollY = top_scrollY;
            this.mTableView_mc.ReloadVisibleCells();
        }

        private void RemoveTableView()
        {
            if (this.mTableView_mc != null)
            {
                this.mTableView_mc.Destroy();
                mAsset_mc.removeChild(this.mTableView_mc);
                this.mTableView_mc = null;
            }
        }

        private int DelegateNumOfCells()
        {
            return mPurcasableList.Count;
        }

        /// <summary>
        /// Each call sums the heights of every row above index, so its cost grows with the index.
        /// It writes that y into the shared mRectPerCell and returns it. For index 2 with rows of
        /// 200 and 240 above, y is 440.
        /// </summary>
        private Rect DelegateCellRect(int index)
        {
            float cellY = 0f;
            for (int i = 1; i <= index; i++)
            {
                cellY += GetCellHeight(i - 1);
            }
            mRectPerCell.y = cellY;

            return mRectPerCell;
        }

        /// <summary>
        /// カードのセルの高さを取得
        /// </summary>
        private float GetCellHeight(int index)
        {
            var height = 0f;
            var card = mPurcasableList[index];
            // Only a card with RemainCount -1 and no class restriction uses the plain height.
            // Every other card gets an extra TRADABLE_COUNT_HEIGHT.
            if (card.RemainCount == -1 && !card.ExistClassRestricted)
            {
                height = mRectPerCell.height;
            }
            else
            {
                height = mRectPerCell.height + ShopItemCell.TRADABLE_COUNT_HEIGHT;
            }

            return height;
        }

        private DisplayObject DelegateCreateCell(int index, System.Object reuseCell)
        {
            ShopItemCell cell = null;
            // A fresh cell is built and scaled only when the table has none to reuse. A reused
            // cell keeps its earlier scale and handlers.
            if (reuseCell == null)
            {
                cell = new ShopItemCell(this.mShopType, (sender) =>
                {
                    // The handlers read the cell's Index at tap time, and Index and content are
                    // reassigned on every call below. A reused cell therefore reports the row it
                    // currently shows.
                    this.mSelectPurchaseCallback(sender.Index);
                }, (sender) =>
                {
                    this.mSelectCardCallback(sender.Index);
                });
                Scale(cell, this.mResizedScale);
            }
            else
            {
                cell = reuseCell as ShopItemCell;
            }

            cell.Index = index;
            cell.Update(mPurcasableList[index]);

            return cell;
        }

        private ShopType mShopType;
        private Action<int> mSelectPurchaseCallback;
        private Action<int> mSelectCardCallback;

        private List<IShopCard> mPurcasableList;

        private float mResizedScale;
        private Rect mRectPerCell;

        // カードリスト生成クラス
        private TableView mTableView_mc;
        // ヘッダー
        private CardBoxHeader mHeader_mc;
        // カード一覧が 0 枚の場合
        private MovieClip mEmpty_mc;
    }
}
