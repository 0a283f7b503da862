/*
 * Shows a four-column scrolling grid of card thumbnails below a header with sort and filter
 * buttons. It keeps no card list of its own: every count, cell and refresh goes back to
 * DelegateCardList, DelegateCardSort and DelegateCreateCard, so the owner must set these before
 * BuildTable. TableView pulls the cell count, cell rectangles and cells through the private
 * Delegate methods and may hand back a reused cell, which UpdateCard fills with the card at its
 * index. Scrolling sets the table's StartIndex to the first cell of the top visible row and
 * forwards the offset to ScrollCallback. An empty-list message is shown whenever the count is
 * zero.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using pumpkin.display;
using pumpkin.swf;

using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Views;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.UIControls;

namespace BraleZo.ReversiD.Main.Views
{
	public class CardBoxView : AppDisplayObjectContainer
	{
		public static readonly float PSD_TABLE_WIDTH;

		static CardBoxView() {
			int diffW = 35;
			// 1024 - 70 = 954; AddTableView narrows the table to 954/1024 of the available width.
			PSD_TABLE_WIDTH = 1024 - (diffW * 2);
		}

		// ---- プロパティ ----.

		public Action<float> ScrollCallback { get; set; }

		public Action<int, CardThumbnail> DelegateAppearCard { get; set; }

		/** リスト更新 */
		public Func<List<ImmutableCardModel>> DelegateCardList { get; set; }

		/** ソートタイプ */
		public Func<CardSort> DelegateCardSort { get; set; }

		/** カードのサムネイルを作成 */
		public Func<int, CardThumbnail> DelegateCreateCard { get; set; }

		public Action SelectSortCallback { get; set; }

		public Action SelectFilterCallback { get; set; }

		// ---- フィールド ----.

		private Rect mRectPerCard;
		private Rect mContentRect;

		private CardBoxHeader mHeader_mc;

		private TableView mTableView_mc;

		/// <summary>
		/// Shared by CalculateCellPosition and UpdateStartIndex, so rows stay consistent with the
		/// start index.
		/// </summary>
		private int mMaxCol = 4;

		/** サムネイル拡大暫定対応 */
		private float mResizedScale = LayoutUtils.SCALE_X_EXCLUDE_TAB_NAV_BAR;

		// ---- 関数 ----.

		public CardBoxView(Rect contentRect)
		{
			// デフォルト maxSize だとスムーススクロールで影の書き込みが間に合わないことがあるのでとりあえず大きめにしておく.
			TextureManager.instance.dynamicMaterialPurgeTrigger = int.MaxValue;

			mContentRect = contentRect;

			mRectPerCard.width = 237;
			mRectPerCard.height = 200;
			// Example: at scale 0.9 each cell takes 213.3 by 180.
			mRectPerCard.width *= this.mResizedScale;
			mRectPerCard.height *= this.mResizedScale;

			this.AddChildren();

			this.Layout();
		}

		public bool HeaderHidden
		{
			// GetTableRect reads this, so set it before building the table.
			get { return !mHeader_mc.visible; }
			set { mHeader_mc.visible = !value; }
		}

		public bool MaskEnabled
		{
			get { return (mTableView_mc == null) ? false : mTableView_mc.MaskEnabled; }
			set { if(mTableView_mc != null) { mTableView_mc.MaskEnabled = value; } }
		}

		/** 今表示されているサムネイル */
		public CardThumbnail[] VisibleThumbnails
		{
			get
			{
				List<DisplayObject> cells = mTableView_mc.VisibleCells;
				CardThumbnail[] thumbs = new CardThumbnail[cells.Count];
				int i = 0;
				foreach(DisplayObject cell in cells) {
					// Cells that are not CardThumbnail become null entries.
					thumbs[i++] = cell as CardThumbnail;
				}
				return thumbs;
			}
		}

		public override void Destroy()
		{
			this.RemoveTableView();
			RemoveEmptyMessage();
			RemoveHeader();
			ScrollCallback = null;
			base.Destroy();
		}

		public void BuildTable(bool isFiltered)
		{
			List<ImmutableCardModel> list = DelegateCardList();

			// A null list shows the empty message and leaves the header unchanged.
			if(list == null)
			{
				RemoveTableView();
				AddEmptyMessage();
				return;
			}

			AddTableView();
			this.mHeader_mc.CardSort = this.DelegateCardSort();

			this.mHeader_mc.HighlightFilter(isFiltered);
		}

		public void ReloadTable()
		{
			// Unlike BuildTable, a null list still builds an empty table; DelegateNumOfCells then
			// returns 0 and the empty message appears.
			this.AddTableView();
			this.mHeader_mc.CardSort = this.DelegateCardSort();
		}

		public void ScrollTo(string uqId)
		{
			List<ImmutableCardModel> list = DelegateCardList();
			if(list == null) { return; }
			int index = -1;
			// Takes the first match and skips null entries.
			for(int i = 0; i < list.Count; i++) {
				ImmutableCardModel model = list[i];
				if(model == null) { continue; }
				if(model.UqId == uqId) {
					index = i;
					break;
				}
			}
			if(index < 0) { return; }
			Rect r = DelegateCellRect(index);
			// Example at scale 1: index 9 is row 2, y 400, so ScrollY becomes -420. Requires a
			// built table.
			mTableView_mc.ScrollY = -r.y - 20;
		}

		public void ScrollToTop()
		{
			// UpdateStartIndex treats any positive offset as the top row.
			this.mTableView_mc.ScrollY = float.MaxValue;
		}

		public void ScrollTo(float toY)
		{
			this.mTableView_mc.ScrollY = toY;
		}

		public void ReloadVisibleThumbnails()
		{
			this.UpdateContentSize();
			this.mTableView_mc.ReloadVisibleCells();
			this.UpdateEmptyMessage();
		}

		public void ReloadVisibleThumbnailAtIndex(int index)
		{
			foreach(CardThumbnail thumbnail in this.VisibleThumbnails) {
				// Thumbnails not on screen are skipped; they get updated when the table creates
				// them.
				if(thumbnail.Index == index) {
					this.UpdateCard(index, thumbnail);
				}
			}
			this.UpdateEmptyMessage();
		}

		public CardThumbnail[] GetVisibleThumbnails()
		{
			return this.VisibleThumbnails;
		}

		public void AddHeaderAssistButton(Action callback)
		{
			mHeader_mc.AddAssistButton(callback);
		}

		public void HighlightAssistButton(bool highlight)
		{
			if(mHeader_mc == null)
			{
				return;
			}
			mHeader_mc.HighlightAssist(highlight);
		}

		// ---- リストが空のときのメッセージ ----.

		private void UpdateEmptyMessage()
		{
			if(DelegateNumOfCells() == 0)
			{
				AddEmptyMessage();
			}
			else
			{
				RemoveEmptyMessage();
			}
		}

		private void AddEmptyMessage()
		{
			// The guard keeps the message from being added twice.
			if(mEmptyMessage_mc != null)
			{
				return;
			}

			this.mEmptyMessage_mc = LinkageSWF.CreateMovieClip(LinkageSWF.CARD_BOX, "EmptyCardText");
			Scale(mEmptyMessage_mc, mResizedScale);

			mEmptyMessage_mc.x	= LayoutUtils.STAGE_W * 0.5f;
			Rect r				= GetTableRect();
			// Centred in the table area, which depends on header visibility.
			mEmptyMessage_mc.y	= r.center.y;

			this.addChild(mEmptyMessage_mc);
		}

		private void RemoveEmptyMessage()
		{
			if(mEmptyMessage_mc == null)
			{
				return;
			}
			this.removeChild(mEmptyMessage_mc);
			mEmptyMessage_mc = null;
		}

		private MovieClip mEmptyMessage_mc;

		// ---- フッターアイコン ----.

		public void UpdateMessage(string linkageName)
		{
			RemoveMessage();
			// Null only removes the current message.
			if(linkageName == null)
			{
				return;
			}
			mMessage_mc = LinkageSWF.CreateMovieClip(LinkageSWF.CARD_BOX, linkageName);
			this.addChild(mMessage_mc);
			Scale(mMessage_mc, LayoutUtils.MIN_SCALE);
			this.addChild(mMessage_mc);
			mMessage_mc.x = LayoutUtils.STAGE_W * 0.5f;
			Rect r = this.GetTableRect();
			float diffY = 20 * mMessage_mc.scaleX;
			// Puts the bottom edge 20 scaled units above the table's bottom.
			mMessage_mc.y = r.yMax - mMessage_mc.height * 0.5f - diffY;
		}

		private void RemoveMessage()
		{
			if(mMessage_mc != null)
			{
				removeChild(mMessage_mc);
				mMessage_mc = null;
			}
		}

		private MovieClip mMessage_mc;

		// ---- レイアウト ----.

		protected override void Layout()
		{
			base.Layout();
			Scale(mHeader_mc, LayoutUtils.SCALE_X);
			// One unit above the content top.
			mHeader_mc.y = mContentRect.y - 1;
		}

		private Rect GetTableRect()
		{
			Rect r = mContentRect;
			if(HeaderHidden)
			{
			}
			else
			{
				// Example: content y 100 with a 90-high header gives a table from 190, 90 shorter.
				r.y += mHeader_mc.HeightExludeShadow;
				r.height -= mHeader_mc.HeightExludeShadow;
			}
			return r;
		}

		// ---- 子の追加 ----.

		private void AddChildren()
		{
			AddAsset(null);
			AddHeader();
		}

		// ---- ヘッダー ----.

		private void AddHeader()
		{
			mHeader_mc = new CardBoxHeader(
				()=>{ if(SelectFilterCallback != null) { SelectFilterCallback(); } },
				()=>{ if(SelectSortCallback   != null) { SelectSortCallback(); } }
			);
			mAsset_mc.addChild(mHeader_mc);
			mHeader_mc.PossessionCardHidden = true;
		}

		private void RemoveHeader()
		{
			if(mHeader_mc == null) { return; }
			this.mHeader_mc.Destroy();
			mAsset_mc.removeChild(mHeader_mc);
			mHeader_mc = null;
		}

		// ---- テーブル ----.

		private void AddTableView()
		{
			// The table is always rebuilt from scratch.
			RemoveTableView();

			Rect r	=  GetTableRect();
			float w	 = r.width;
			r.width *= PSD_TABLE_WIDTH / 1024f;
			// Example: 1000 available gives 931.6 wide, shifted right by 34.2 to centre it.
			r.x		+= (w - r.width) * 0.5f;

			float offsetTop    = 40 * this.mResizedScale;
			float offsetBottom = 40 * this.mResizedScale;
			float offsetLeft   = 40 * this.mResizedScale;

			mTableView_mc = new TableView(r.width, r.height, offsetTop, offsetBottom, offsetLeft);
			// Index 0 keeps the table behind the header and messages.
			this.addChildAt(mTableView_mc, 0);
			mTableView_mc.x = r.x;
			mTableView_mc.y = r.y;

			// Delegates must be set before UpdateContentSize, which calls DelegateCellRect.
			this.mTableView_mc.DelegateNumOfCells	= this.DelegateNumOfCells;
			this.mTableView_mc.DelegateCellRect		= this.DelegateCellRect;
			this.mTableView_mc.DelegateCreateCell	= this.DelegateCreateCell;
			this.mTableView_mc.ScrollCallback       = OnScroll;

			this.UpdateContentSize();
			this.mTableView_mc.ReloadVisibleCells();
			this.mTableView_mc.ScrollBarX = r.width;
			this.mTableView_mc.MaskEnabled = true;
			this.UpdateEmptyMessage();
		}

		private void RemoveTableView()
		{
			if(this.mTableView_mc != null)
			{
				this.mTableView_mc.Destroy();
				this.removeChild(mTableView_mc);
				this.mTableView_mc = null;
			}
		}

		// ---- カード ----.

		private void UpdateCard(int index, CardThumbnail thumbnail)
		{
			// Null if the index is out of range.
			ImmutableCardModel model = this.GetCardByIndex(index);
			CardSort sort = this.DelegateCardSort();
			if(thumbnail != null)
			{
				// Both skill sorts are shown with the combined SKILL_AND_COMBO layout.
				if(sort == CardSort.SKILL1 || sort == CardSort.SKILL2) {
					thumbnail.Update(model, CardSort.SKILL_AND_COMBO);
				} else {
					thumbnail.Update(model, sort);
				}

				// Called after the thumbnail has its data.
				if(DelegateAppearCard != null)
				{
					DelegateAppearCard(index, thumbnail);
				}
			}
		}

		private ImmutableCardModel GetCardByIndex(int index)
		{
			// Returns null outside 0..count-1, including for a null list.
			if(index < 0 || DelegateNumOfCells() <= index)
			{
				return null;
			}
			return this.DelegateCardList()[index];
		}

		// ---- セルのデリゲート ----.

		private int DelegateNumOfCells()
		{
			List<ImmutableCardModel> list = this.DelegateCardList();
			// A null list counts as zero cells.
			if(list == null) { return 0; }
			return this.DelegateCardList().Count;
		}

		private Rect DelegateCellRect(int index)
		{
			Vector2 p = this.CalculateCellPosition(index);
			// One Rect field is reused, but Rect is a struct, so each caller gets its own copy.
			this.mRectPerCard.x = p.x;
			this.mRectPerCard.y = p.y;
			return this.mRectPerCard;
		}

		private DisplayObject DelegateCreateCell(int index, object reuseCell)
		{
			CardThumbnail card = null;
			if(reuseCell == null)
			{
				card = this.CreateCard(index);
			}
			else
			{
				// A reused cell keeps its size and is only given new data.
				card = reuseCell as CardThumbnail;
			}

			// Index must be set before UpdateCard, since ReloadVisibleThumbnailAtIndex matches on
			// it.
			card.Index = index;
			this.UpdateCard(index, card);
			return card;
		}

		// ---- テーブルの全体サイズ ----.

		private void UpdateContentSize()
		{
			Vector2 size = this.mTableView_mc.ContentSize;
			// Example at scale 1: 10 cells end at index 9, row 2, so height is 600; with no cells
			// index -1 maps to (0,0) and the height is one cell.
			size.y = this.DelegateCellRect(this.DelegateNumOfCells() - 1).yMax;
			this.mTableView_mc.ContentSize = size;
		}

		// ---- カードの作成 ----.

		private CardThumbnail CreateCard(int index)
		{
			CardThumbnail thumbnail = this.DelegateCreateCard(index);
			Scale(thumbnail, this.mResizedScale);
			return thumbnail;
		}

		// ---- カードウィンドウ用の色々 ----.

		private Vector2 CalculateCellPosition(int index)
		{
			if(index < 0)
			{
				return Vector2.zero;
			}

			int x = index % this.mMaxCol;
			// Integer division already floors: index 6 is column 2, row 1, at (474, 200) at scale
			// 1.
			int y = Mathf.FloorToInt((float)(index / this.mMaxCol));
			return new Vector2(x * this.mRectPerCard.width, y * this.mRectPerCard.height);
		}

		// ====  スクロールされたら  ====
		private void OnScroll(float now)
		{
			this.UpdateStartIndex(now);

			if(ScrollCallback != null)
			{
				ScrollCallback(now);
			}
		}

		/** テーブルビューに渡す始点を更新 */
		private void UpdateStartIndex(float now)				// startIndex
		{
			// Positive offsets clamp to 0. Example: -450 with 200-high cells gives row 2, so start
			// index 8.
			float py = now > 0 ? 0 : now * -1;
			int row  = Mathf.FloorToInt(py / this.mRectPerCard.height);
			this.mTableView_mc.StartIndex = row * this.mMaxCol;
		}
	}
}
