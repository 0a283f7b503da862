/*
 * Lists purchasable products as a scrolling table of StarPieceCell rows, in an area sized from the
 * navigation bar height and the footer's height. A warning sits above the first row and an
 * optional view follows the last row. Sale products use a different row height, so row positions
 * and the content height are sums of per-product heights. A cell is marked purchasable only when
 * its price fits the usable amount of the age range model, and a press sends the row index to the
 * purchase callback. The footer is built before the table because the table's height is taken from
 * the footer.
 */
using System;
using UnityEngine;
using pumpkin.display;

using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Assets;

namespace BraleZo.ReversiD.Main.Views.Purchase
{
    /// <summary>
    /// 星のかけら回復
    /// </summary>
    public class PurchaseProductListView : AppDisplayObjectContainer
    {
        #region ActionField

        private Action<int> mPurchaseCallback;

        private Action<int> mDetailButtonCallback;

        private Action mCloseCallback;

        #endregion

        /// <summary>
        /// Scaled size and centred x shared by every row; only its height is replaced for sale
        /// products.
        /// </summary>
        private Rect mRectPerCell;

        private float mResizedScale;

        /// <summary>
        /// Scaled row height for sale products, which GetCellHeight uses in place of mRectPerCell's
        /// height.
        /// </summary>
        private float mHeightPerCellSale;

        private ImmutablePurchaseProductListModel mProductList;

        private ImmutablePurchaseAgeRangeModel mAgeRange;

        private TableView mTableView_mc;

        private MovieClip mTableFooterView_mc;

        private PurchaseViewFooter mFooter_mc;

        public PurchaseProductListView(
                ImmutablePurchaseProductListModel productList,
                ImmutablePurchaseAgeRangeModel ageRange,
                MovieClip tableFooterView,
                Action<int> purchaseCallback,
                Action<int> detailButtonCallback,
                Action closeCallback
                    )
        {
            mProductList = productList;
            mAgeRange = ageRange;
            mTableFooterView_mc = tableFooterView;

            mPurchaseCallback = purchaseCallback;
            mCloseCallback = closeCallback;
            mDetailButtonCallback = detailButtonCallback;

            mResizedScale = LayoutUtils.SCALE_X_EXCLUDE_TAB_NAV_BAR;

            // 初期化
            AddChildren();
            // AddTableView runs last because it needs the footer's height and calls Update, which
            // also updates the footer.
            Layout();
            AddTableView();
        }

        public override void Destroy()
        {
            RemoveTableView();
            mFooter_mc.Destroy();
            base.Destroy();
        }

        public void Update()
        {
            // Recomputes the scroll extent as the product rows, then the optional footer view plus
            // a gap of 50 scaled units. At scale 1, rows 200, 260 and 200 tall with a footer view
            // 150 tall place the view at 660 and make the content 860 tall.
            Vector2 content = mTableView_mc.ContentSize;
            content.y = GetContentHeight();

            // 広告があれば表示
            if (mTableFooterView_mc != null)
            {
                mTableFooterView_mc.y = content.y;

                // 広告の高さを元にセクションを計算する
                content.y += mTableFooterView_mc.height + 50 * mResizedScale;
            }

            mTableView_mc.ContentSize = content;
            mTableView_mc.ReloadVisibleCells();

            // フッタ
            mFooter_mc.Update();
        }

        int DelegateNumOfCells()
        {
            return mProductList.Count;
        }

        Rect DelegateCellRect(int index)
        {
            // CALCULATE RECT FOR PER CELL
            var rect = new Rect(mRectPerCell.x, 0, mRectPerCell.width, 0);

            // 位置を取得
            float val = 0f;
            // Sums the heights of all earlier rows, so each call takes time in proportion to
            // index; with rows 200 and 260 tall before it, row 2 starts at 460.
            for (int i = 0; i < index; i++)
            {
                val = val + GetCellHeight(mProductList[i]);
            }

            // Calc height
            rect.height = GetCellHeight(mProductList[index]);
            rect.y = val;
            return rect;
        }

        DisplayObject DelegateCreateCell(int index, object reuseCell)
        {
            StarPieceCell cell = null;
            if (reuseCell == null)
            {
                // The purchase handler reads the cell's Index when pressed, so a reused cell
                // reports the row it currently shows.
                cell = new StarPieceCell(sender => { mPurchaseCallback(sender.Index); });
                Scale(cell, mResizedScale);
            }
            else
            {
                cell = reuseCell as StarPieceCell;
            }
            cell.Index = index;
            var model = mProductList[index];
            // A price of 1200 against a usable amount of 1000 gives false; 1000 against 1000 gives
            // true.
            cell.Update(model, (model.Price <= mAgeRange.UsableAmount));
            return cell;
        }


        protected override void Layout()
        {
            base.Layout();
        }


        #region Method

        /// <summary>
        /// 子オブジェクトの追加
        /// </summary>
        private void AddChildren()
        {
            AddAsset(null);
            AddFooter();
        }

        private void AddFooter()
        {
            mFooter_mc = new PurchaseViewFooter(mAgeRange,
                    (index) =>
                    {
                        mDetailButtonCallback(index);
                    },
                    () =>
                    {
                        mCloseCallback();
                    });
            addChild(mFooter_mc);
        }

        private void AddTableView()
        {
            RemoveTableView();

            // 上下のパスを除いた領域を求める
            float contentY = LayoutUtils.NAV_BAR_H;
            // The table's height comes from the footer, so AddFooter must have run before this.
            float contentHeight = mFooter_mc.ActualHeight - mFooter_mc.ShadowHeight;

            Rect contentRect = LayoutUtils.CalculateContentRect(contentY, contentHeight);

            // MEMO : SDK請求書対応でPaddingが変更
            float topPaddingPerCell = (50 + 190) * mResizedScale;
            float bottomPaddingPerCell = 50 * mResizedScale;
            // 中央寄せ
            // セルの大きさを元に フレームに関しては、フレームを中央に寄せられないので、大丈夫
            mRectPerCell = StarPieceCell.CELL_RECT;
            mRectPerCell.width *= mResizedScale;
            mRectPerCell.height *= mResizedScale;
            // Centres the rows in the content width, so rows 600 wide in a content area 640 wide
            // get x 20.
            mRectPerCell.x = (contentRect.width - mRectPerCell.width) * 0.5f;

            mHeightPerCellSale = StarPieceCell.CELL_SALE_RECT.height * mResizedScale;

            mTableView_mc = new TableView(contentRect.width, contentRect.height, topPaddingPerCell, bottomPaddingPerCell, 0);
            mTableView_mc.x = contentRect.x;
            mTableView_mc.y = contentRect.y;
            mTableView_mc.DelegateNumOfCells = DelegateNumOfCells;
            mTableView_mc.DelegateCellRect = DelegateCellRect;
            mTableView_mc.DelegateCreateCell = DelegateCreateCell;

            mAsset_mc.addChild(mTableView_mc);
            
            // WarningをTableView内の一番上に増やす
            MovieClip warning = LinkageSWF.CreateMovieClip(LinkageSWF.PURCHASE, "WarningText");
            mTableView_mc.ScrollView.addChild(warning);
            Scale(warning, mResizedScale);
            warning.x = contentRect.width * 0.5f;

            // y調整
            warning.y = -warning.height - 38 * mResizedScale;
            
            // TableFooterを最後尾につける
            if (mTableFooterView_mc != null)
            {
                Scale(mTableFooterView_mc, mResizedScale);

                mTableView_mc.ScrollView.addChild(mTableFooterView_mc);
                // The footer view shares the rows' x; Update sets its y to the end of the rows.
                mTableFooterView_mc.x = mRectPerCell.x;
            }
            
            // First sizing of the content, made once the row rectangle and the sale height are
            // known.
            Update();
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

        #endregion

        #region Helper

        private float GetContentHeight()
        {
            float val = 0f;
            foreach (var model in mProductList)
            {
                val = val + GetCellHeight(model);
            }
            return val;
        }

        private float GetCellHeight(ImmutablePurchaseProductModel product)
        {
            // Sale products take mHeightPerCellSale, and all other products take the regular row
            // height.
            return (product.IsSale == false) ? mRectPerCell.height : mHeightPerCellSale;
        }

        #endregion
    }
}
