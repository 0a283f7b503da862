/*
 * Builds a scrolling list of purchasable products with a footer bar, a warning text above the
 * first row and an optional caller-supplied view below the last row. Row geometry is computed once
 * in AddTableView and read by the table view's delegates. Rows are StarPieceCell views whose
 * height depends on whether the product is on sale. The constructor must add the footer before
 * AddTableView, because the visible area is computed from the footer's height, and Update
 * recomputes the content size from the product list and redraws the visible rows.
 */
using System;
using UnityEngine;
using pumpkin.display;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;

namespace BraleZo.ReversiD.Main.Views
{
	public class PurchaseProductListView : AppDisplayObjectContainer {
		
		#region method
		
		public PurchaseProductListView(ImmutablePurchaseProductListModel productList,
		                               ImmutablePurchaseAgeRangeModel ageRange,
		                               MovieClip tableFooterView,
		                               Action<int> purchaseCallback,
		                               Action<int> detailButtonCallback,
		                               Action closeCallback) {
			
			mProductList = productList;
			mAgeRange = ageRange;
			mTableFooterView_mc = tableFooterView;
			mPurchaseCallback = purchaseCallback;
			mCloseCallback = closeCallback;
			mDetailButtonCallback = detailButtonCallback;
			mResizedScale = LayoutUtils.SCALE_X_EXCLUDE_TAB_NAV_BAR;

			
			AddChildren();
			Layout();
			AddTableView();
		}
		
		public override void Destroy() {
			RemoveTableView();
			mFooter_mc.Destroy();
			base.Destroy();
		}

		/// <summary>
		/// Content height is the sum of the row heights. The optional footer view is placed at that
		/// height, and the content grows by the footer's height plus 50 scaled units. For example,
		/// rows of 200, 260 and 200 with a 100-high footer at scale 0.8 give 660 + 100 + 40 = 800.
		/// </summary>
		public void Update() {
			Vector2 size = mTableView_mc.ContentSize;
			size.y = GetContentHeight();
			
			if(mTableFooterView_mc != null) {
				mTableFooterView_mc.y = size.y;
				size.y += mTableFooterView_mc.height + 50 * mResizedScale;
			}
			
			mTableView_mc.ContentSize = size;
			mTableView_mc.ReloadVisibleCells();
			mFooter_mc.Update();
		}


		#endregion
		
		#region private method

		#region TableView delegate
		private int DelegateNumOfCells() {
			return mProductList.Count;
		}
		
		/// <summary>
		/// Rows have varying heights, so a row's top is the sum of every earlier row's height. With
		/// heights 200 and 260, row 2 starts at y 460.
		/// </summary>
		private Rect DelegateCellRect(int index) {
			Rect rect = new Rect (mRectPerCell.x, 0, mRectPerCell.width, 0);
			
			float top = 0f;
			for (int i = 0; i < index; ++i) {
				top += GetCellHeight(mProductList[i]);
			}
			rect.height = GetCellHeight(mProductList [index]);
			rect.y = top;
			
			return rect;
		}
		
		/// <summary>
		/// New cells are scaled once and given a purchase callback that reports the cell's own
		/// Index, while reused cells keep their scale. Index is reassigned on every call, so a
		/// recycled cell reports the row it currently shows.
		/// </summary>
		private DisplayObject DelegateCreateCell(int index, object reuseCell) {
			StarPieceCell cell = null;
			
			if (reuseCell == null) {
				cell = new StarPieceCell((x) => {
					mPurchaseCallback(x.Index);
				});
				Scale(cell, mResizedScale);
			} else {
				cell = reuseCell as StarPieceCell;
			}
			
			cell.Index = index;

			ImmutablePurchaseProductModel productModel = mProductList[index];
			// The cell is told whether the product's price is selectable under the age range.
			cell.Update(productModel, mAgeRange.IsSelectable(productModel.Price));

			return cell;
		}
		#endregion


		protected override void Layout() {
			base.Layout();
		}
		
		private void AddChildren() {
			AddAsset();
			AddFooter();
		}
		
		private void AddFooter() {
			mFooter_mc = new PurchaseViewFooter(mAgeRange, (index) => {
				mDetailButtonCallback(index);
			}, () => {
				mCloseCallback();
			});
			addChild(mFooter_mc);
		}
		
		/// <summary>
		/// The scroll area spans from below the navigation bar down to the footer's height minus
		/// its shadow. Cell width and height are scaled, and the cells are centered: a 1000-wide
		/// area with 800-wide cells gives x 100. These values must be set before Update runs,
		/// because GetCellHeight reads them.
		/// </summary>
		private void AddTableView() {
			RemoveTableView();
			
			float contentTop = LayoutUtils.NAV_BAR_H;
			float contentBottom = mFooter_mc.ActualHeight - mFooter_mc.ShadowHeight;
			Rect scrollVewRect = LayoutUtils.CalculateContentRect(contentTop, contentBottom);
			
			float paddingTop = 50 * mResizedScale;
			
			mRectPerCell = StarPieceCell.CELL_RECT;
			mRectPerCell.width *= mResizedScale;
			mRectPerCell.height *= mResizedScale;
			mRectPerCell.x = (scrollVewRect.width - mRectPerCell.width) * 0.5f;
			
			mHeightPerCellSale = StarPieceCell.CELL_SALE_RECT.height * mResizedScale;
			
			mTableView_mc = new TableView(scrollVewRect.width, scrollVewRect.height, paddingTop + 190f * mResizedScale, paddingTop, 0);
			mTableView_mc.x = scrollVewRect.x;
			mTableView_mc.y = scrollVewRect.y;
			
			mTableView_mc.DelegateNumOfCells = DelegateNumOfCells;
			mTableView_mc.DelegateCellRect = DelegateCellRect;
			mTableView_mc.DelegateCreateCell = DelegateCreateCell;
			
			mAsset_mc.addChild(mTableView_mc);

			
			MovieClip warningTextMC = LinkageSWF.CreateMovieClip(LinkageSWF.PURCHASE, "WarningText");
			mTableView_mc.ScrollView.addChild(warningTextMC);
			Scale (warningTextMC, mResizedScale);
		
			warningTextMC.x = scrollVewRect.width * 0.5f;
			// A negative y places the warning text above the first row, with its bottom 38 scaled
			// units above that row.
			warningTextMC.y = -warningTextMC.height - 38f * mResizedScale;
			
			if(mTableFooterView_mc != null) {
				Scale(mTableFooterView_mc, mResizedScale);
				mTableView_mc.ScrollView.addChild(mTableFooterView_mc);
				mTableFooterView_mc.x = mRectPerCell.x;
			}

			Update();
		}
		
		private void RemoveTableView() {
			if(mTableView_mc != null) {
				mTableView_mc.Destroy();
				mAsset_mc.removeChild(mTableView_mc);
				mTableView_mc = null;
			}
		}
		
		private float GetContentHeight() {
			float height = 0f;
			foreach (ImmutablePurchaseProductModel product in mProductList) {
				height += GetCellHeight(product);
			}
			return height;
		}
		
		private float GetCellHeight(ImmutablePurchaseProductModel product) {
			return product.IsSale ? mHeightPerCellSale : mRectPerCell.height;
		}
			
		#endregion
		
		#region variables
		
		private Action<int> mPurchaseCallback = null;
		private Action<int> mDetailButtonCallback = null;
		private Action mCloseCallback = null;

		
		private Rect mRectPerCell;
		private float mResizedScale;
		private float mHeightPerCellSale;
		private ImmutablePurchaseProductListModel mProductList;
		private ImmutablePurchaseAgeRangeModel mAgeRange;

		
		private TableView mTableView_mc = null;
		private MovieClip mTableFooterView_mc = null;
		private PurchaseViewFooter mFooter_mc = null;
		#endregion
	}
}
