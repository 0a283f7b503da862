/*
 * Main card box screen: a header with filter and sort buttons over a scrolling table of card
 * thumbnails, with at most one filter or sort panel laid over them. BuildTable stores the box
 * model and filter, rebuilds the table and syncs the header. Selection, appearance and scroll
 * events from the table are passed on through this view's own callbacks, with this view as sender.
 * The header toggles the panels, and a choice in a panel closes it and reports the new sort or
 * filter outward rather than rebuilding anything here. The constructor runs AddChildren before
 * Layout because Layout scales and places the header.
 */
using System;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.UIControls;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;
using BraleZo.ReversiD.Main.Models;
using pumpkin.display;
using pumpkin.events;
using UnityEngine;

namespace BraleZo.ReversiD.Main.Views.CardBox 
{
	/**
	 * カードボックスのメインビュー
	 * パネルの開閉もここで扱う
	 */
	public class CardBoxView : AppDisplayObjectContainer
	{
		#region Public Variables
		/// <summary>
		/// Receives the table's scroll position through OnScroll.
		/// </summary>
		public Action<float> ScrollCallback { get; set; }
		/**
		 * カードボックスのテーブル描写クラスが選択されたときのデリゲートコールバック.
		 */
		public Action<CardBoxView, int, CardThumbnail> DelegateSelectCard { get; set; }
		/**
		 * カードボックスのテーブル描写クラスが出現しているカードを返して来るコールバック.
		 */
		public Action<CardBoxView, int, CardThumbnail> DelegateAppearCards { get; set; }
		
		/**
		 * デッキカードフィルターが切り替えられたときに発行される
		 */
		public Action<CardBoxView, CardFilter> DelegateSelectDeckFilter { get; set; }
		
		/**
		 * カードボックスのソートが切り替えられたときに発行される
		 */
		public Action<CardBoxView, CardSort> DelegateSelectCardSort { get; set; }
		
		/**
		 * カードボックスのヘッダーの表示・非表示を設定できるプロパティ
		 */
		public bool HiddenHeader 
		{ 
			get
			{
				// Hidden is the inverse of the header's visibility; TableY reads it, so a change
				// moves the table only when AddTableView next computes its rect.
				return !mHeader_mc.visible;
			}
			set
			{
				mHeader_mc.visible = !value;
			}
		}
		#endregion
		#region Protected Variables
		/// <summary>
		/// Space kept free below the table; TableRect and PanelRect both subtract it.
		/// </summary>
		protected float mBottomMargin;
		
		/// <summary>
		/// Passed only to the filter panel when it opens.
		/// </summary>
		protected int mFilteredDeckCount;
		
		/// <summary>
		/// Null means no table is shown; ReloadTable, ScrollTo and the sort panel read it, so they
		/// expect BuildTable to have been given a non-null box.
		/// </summary>
		protected Models.ImmutableCardBoxModel mCardBox;
		
		/// <summary>
		/// Last filter given to BuildTable; the header and the filter panel start from it.
		/// </summary>
		private CardFilter mFilter;
		
		protected CardBoxTableView mTableView_mc;
		
		protected CardBoxHeader mHeader_mc;
		protected MovieClip mErrorMessage_mc;
		#endregion
		#region Unity callback
		
		public CardBoxView(float bottomMargin, int filteredDeckCount)
		{
			mBottomMargin = bottomMargin;
			mFilteredDeckCount = filteredDeckCount;
			AddChildren();
			Layout();
		}
		
		public override void Destroy()
		{
			// The panel, table and header are torn down before the callbacks are cleared and the
			// base is destroyed.
			RemovePanel();
			// Table
			RemoveTableView();
			
			// Header
			mHeader_mc.Destroy();
			
			ScrollCallback = null;
			DelegateSelectCard = null;
			DelegateSelectDeckFilter = null;
			DelegateSelectCardSort = null;
			
			base.Destroy();
		}
		#endregion
		#region Public Method
		/**
		 * カードボックスを作り直す。カードボックスがnullの場合は、テーブルを外す。
		 * @param cardBox カードボックス情報
		 * @param filter カードフィルター情報
		 */
		public void BuildTable(Models.ImmutableCardBoxModel cardBox, CardFilter filter=CardFilter.ALL)
		{
			// Both values are stored before the null check, so a null box also records the filter.
			mCardBox = cardBox;
			mFilter = filter;
			
			// NOTE: NULLで来た場合は全てのセルを消す
			if (mCardBox == null)
			{
				RemoveTableView();
				return;
			}
			
			// AddTableView removes any existing table first, so repeated BuildTable calls replace
			// the table instead of stacking tables.
			AddTableView();
			mHeader_mc.CardSort = mCardBox.SortOrder;
			mHeader_mc.Filter = mFilter;
		}
		
		/**
		 * テーブルをリロードする
		 */
		public void ReloadTable()
		{
			mTableView_mc.ReloadTable();
			mHeader_mc.CardSort = mCardBox.SortOrder;
		}
		
		/**
		 * カードボックスのスクロール位置を強制的に移動する
		 * @param uqId カードのUqID
		 */
		public void ScrollTo(string uqId)
		{
			var index = mCardBox.SearchIndexByUqId(uqId);
			// A negative index means the id is not in the box, and the scroll position is left as
			// it is.
			if (index < 0)
			{
				return;
			}
			
			var rect = mTableView_mc.DelegateCellRect(index);
			// ScrollY is the negated cell top minus a further 20; a cell at y 500 gives -520.
			mTableView_mc.CardTableView.ScrollY = (-rect.y) - 20f;
		}
		
		/**
		 * カードボックスのスクロール位置を強制的に移動する
		 * @param toY スクロール位置
		 */
		public void ScrollTo(float toY)
		{
			mTableView_mc.CardTableView.ScrollY = toY;
		}
		
		/**
		 * カードテーブル上に出ているサムネイル群を再構築する
		 */
		public void ReloadVisibleThumbnails()
		{
			mTableView_mc.ReloadVisibleThumbnails();
		}
		
		/**
		 * カードテーブル上で指定したサムネイルだけ再構築
		 */
		public void ReloadVisibleThumbnailAtIndex(int index)
		{
			mTableView_mc.ReloadThumbnailAtIndex(index);
		}
		
		/**
		 * カードテーブル上に出ているサムネイル群を返す
		 * @return サムネイル群
		 */
		public CardThumbnail[] GetVisibleThumbnails()
		{
			return mTableView_mc.VisibleThumbnails;
		}

		#endregion
		#region Event Response
		
		private void OnScroll(float now)
		{
			if (ScrollCallback != null)
			{
				ScrollCallback(now);
			}
		}
		
		/// <summary>
		/// The table's sender is swapped for this view before the outer callback runs.
		/// </summary>
		private void _DelegateSelectCard(CardBoxTableView sender, int index, CardThumbnail thumbnail)
		{
			if (DelegateSelectCard != null)
			{
				DelegateSelectCard(this, index, thumbnail);
			}
		}
		
		private void _DelegateAppearCards(CardBoxTableView sender, int index, CardThumbnail thumbnail)
		{
			if (DelegateAppearCards != null)
			{
				DelegateAppearCards(this, index, thumbnail);
			}
		}
		#endregion
		#region Protected Method

		protected override void Layout()
		{
			// The header is scaled to the table's content scale; its top sits at the navigation
			// bar height minus one.
			base.Layout();
			
			// ヘッダーの幅は、table幅と同じコンテンツサイズ
			Scale(mHeader_mc, LayoutUtils.SCALE_X);
			mHeader_mc.y = LayoutUtils.NAV_BAR_H - 1;
		}

		/// <summary>
		/// Virtual so a subclass can add its own children before or after the header; the header
		/// must exist before Layout runs.
		/// </summary>
		protected virtual void AddChildren()
		{
			AddAsset(null);
			AddHeader();
		}

		/// <summary>
		/// Content rect from TableY down, leaving mBottomMargin free; subclasses override it to
		/// reserve more space.
		/// </summary>
		protected virtual Rect TableRect
		{
			get
			{
				return LayoutUtils.CalculateContentRect(TableY, mBottomMargin);
			}
		}

		/// <summary>
		/// Factory hook so subclasses can supply another table; the per-card scale is set on it
		/// here.
		/// </summary>
		protected virtual CardBoxTableView CreateTableView(float clipW, float clipH, int maxCol = 4, bool enabledFlag = true)
		{
			var ret = new CardBoxTableView(clipW, clipH, maxCol, enabledFlag);
			ret.ScalePerCard = LayoutUtils.SCALE_X_EXCLUDE_TAB_NAV_BAR;
			return ret;
		}

		protected float TableY
		{
			get
			{
				// The table starts at the header's bottom edge, not counting its shadow, or at the
				// header's top when the header is hidden.
				return mHeader_mc.y + (HiddenHeader ? 0 : mHeader_mc.HeightExludeShadow);
			}
		}

		protected void AddErrorMessage(string errorName)
		{
			// Only one error message is shown at a time; later calls keep the first one.
			if (mErrorMessage_mc != null)
			{
				return;
			}
			mErrorMessage_mc = LinkageSWF.CreateMovieClip(LinkageSWF.CARD_BOX, errorName);
			addChild(mErrorMessage_mc);
			Scale(mErrorMessage_mc, LayoutUtils.MIN_SCALE);
			
			addChild(mErrorMessage_mc);
			mErrorMessage_mc.x = LayoutUtils.STAGE_W * 0.5f;
			var rect = TableRect;
			// The clip is centered horizontally and its centre sits near the table bottom: rect y
			// 100, height 600, clip height 40, scaleX 0.5 give 100+600-20-10 = 670.
			var offsetY = 20f * mErrorMessage_mc.scaleX;
			mErrorMessage_mc.y = rect.y + rect.height - mErrorMessage_mc.height * 0.5f - offsetY;
		}
		
		protected void RemoveErrorMessage()
		{
			// The clip is only detached and forgotten, so the next AddErrorMessage creates a fresh
			// one.
			if (mErrorMessage_mc != null)
			{
				removeChild(mErrorMessage_mc);
				mErrorMessage_mc = null;
			}
		}
		#endregion
		#region Private Utility
		
		private void AddHeader()
		{
			mHeader_mc = new CardBoxHeader(
				true,
				() => 
				{
					// Each header button toggles its own panel: a second press closes it, and
					// pressing the other button replaces the open panel, because the Add methods
					// call RemovePanel first.
					if (mPanel_mc == null || !(mPanel_mc is CardBoxFilterPanel))
					{
						AddFilterPanel();
					}
					else
					{
						RemovePanel();
					}
				},
				() => 
				{
					if (mPanel_mc == null || !(mPanel_mc is CardBoxSortPanel))
					{
						AddSortPanel();
					}
					else
					{
						RemovePanel();
					}
				}
			);
			mAsset_mc.addChild(mHeader_mc);
		}
		
		private void BuildTable()
		{
			// Passes the table fixed spacing values: indent, row gap, top, bottom and frame
			// margins.
			mTableView_mc.BuildTable(
				mCardBox, 
				20f, // 左インデント
				10f, // 行間
				40f, // 上間
				40f, // 下間
				40f  // 枠間
			);
		}
		
		/**
		 * テーブルビューを追加する
		 */
		private void AddTableView()
		{
			// テーブルを外す
			RemoveTableView();
			
			// TableViewの矩形は、幅はビューのコンテントサイズに合わせて、
			// 高さは下の余白分を残して最大限
			Rect rect = TableRect;
			
			// テーブルの作成
			float orgW = rect.width;
			// The table is narrowed to PSD_TABLE_WIDTH/1024 of the content width and centered;
			// with a width of 1024 and a ratio of 960/1024 it becomes 960 wide and shifts right by
			// 32.
			rect.width *= CardBoxTableView.PSD_TABLE_WIDTH / 1024f;
			rect.x += (orgW - rect.width) * 0.5f;
			
			mTableView_mc = CreateTableView(rect.width, rect.height);
			mTableView_mc.x = rect.x;
			mTableView_mc.y = rect.y;
			mTableView_mc.ScrollCallback = OnScroll;
			
			mTableView_mc.DelegateSelectCard = _DelegateSelectCard;
			mTableView_mc.DelegateAppearCards = _DelegateAppearCards;
			
			// Inserted at index 0 so the table is drawn beneath the header and other asset
			// children.
			mAsset_mc.addChildAt(mTableView_mc, 0);
			
			BuildTable();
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

		/// <summary>
		/// The single open panel, either sort or filter, or null when none is open.
		/// </summary>
		private CardBoxPanel mPanel_mc;

		private void AddSortPanel()
		{
			RemovePanel();
			var panel = new CardBoxSortPanel(
				mCardBox.SortOrder,
				(CardSort newSortOrder) => 
				{
					// The panel closes before the new sort is reported; the table is not rebuilt
					// here.
					RemovePanel();
					if (DelegateSelectCardSort != null)
					{
						DelegateSelectCardSort(this, newSortOrder);
					}
				},
				() => 
				{
					RemovePanel();
				}
			);
			addChild(panel);
			mPanel_mc = panel;
			// Sized after it is added, filling PanelRect.
			panel.ResizeToRect(PanelRect);
		}
		
		private void AddFilterPanel()
		{
			RemovePanel();
			var panel = new CardBoxFilterPanel(
				mFilteredDeckCount,
				mFilter,
				(CardFilter newFilter) => 
				{
					// The panel closes before the new filter is reported; the owner decides
					// whether to rebuild.
					RemovePanel();
					if (DelegateSelectDeckFilter != null)
					{
						DelegateSelectDeckFilter(this, newFilter);
					}
				},
				() => 
				{
					RemovePanel();
				}
			);
			addChild(panel);
			mPanel_mc = panel;
			panel.ResizeToRect(PanelRect);
		}

		private void RemovePanel()
		{
			if (mPanel_mc != null)
			{
				mPanel_mc.Destroy();
				removeChild(mPanel_mc);
				mPanel_mc = null;
			}
		}

		private Rect PanelRect
		{ 
			get
			{
				Rect rect = TableRect;
				// The panel height runs from the table top to the stage bottom minus
				// mBottomMargin.
				rect.height = LayoutUtils.STAGE_H - mBottomMargin - rect.y;
				return rect;
			}
		}
		#endregion
	}

}
