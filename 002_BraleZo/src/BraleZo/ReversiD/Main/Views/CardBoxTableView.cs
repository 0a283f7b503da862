/*
 * Lays out a card box as a vertically scrolling grid of card thumbnails on top of a TableView.
 * BuildTable fixes the padding and a per-cell rectangle scaled by ScalePerCard, stores the card
 * box, then builds a fresh TableView and gives it delegates for cell count, cell rectangle and
 * cell creation. The TableView calls these back to place cells and to build or reuse them.
 * UpdateCard fills each cell from the card box and reports it through DelegateAppearCards.
 * Scrolling maps the offset to the first visible row, and the shared mRectPerCard holds both the
 * cell size and the last computed position.
 */
using System;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Views;
using BraleZo.ReversiD.Models;
using UnityEngine;

namespace BraleZo.ReversiD.Main.Views
{
	/// <summary>
	/// カードボックスで使用するTableView.
	/// </summary>
	public class CardBoxTableView : BraleZo.ReversiD.Views.AppDisplayObjectContainer
	{
		/// <summary>
		/// ImageのWidth補正値.
		/// 計算が複雑なので暫定で...
		/// </summary>
		public static readonly float PSD_TABLE_WIDTH = 1024.0f - (35.0f * 2.0f);

		// スクロール時のイベント.
		public System.Action<float> ScrollCallback { get; set; }

		/// <summary>
		/// Cardが呼ばれた時のイベント
		/// </summary>
		public System.Action<CardBoxTableView, int, CardThumbnail> DelegateSelectCard { get; set; }

		/// <summary>
		/// Invoked by UpdateCard after a thumbnail has been filled with card data, whether it was
		/// newly created, reused or reloaded.
		/// </summary>
		public System.Action<CardBoxTableView, int, CardThumbnail> DelegateAppearCards { get; set; }

		/// <summary>
		/// テーブルのView幅.
		/// </summary>
		public float ClipWidth { get; private set; }

		/// <summary>
		/// テーブルのView高さ.
		/// </summary>
		public float ClipHeight { get; private set; }

		/// <summary>
		/// パディングTop
		/// </summary>
		public float PaddingTop { get; private set; }

		/// <summary>
		/// パディングBottom
		/// </summary>
		public float PaddingBottom { get; private set; }

		/// <summary>
		/// パディングLeft
		/// </summary>
		public float PaddingLeft { get; private set; }

		/// <summary>
		/// 1行あたりセルの数.
		/// </summary>
		public int MaxCol { get; private set; }

		/// <summary>
		/// カードのスケール.
		/// 初期値=1.0f
		/// </summary>
		public float ScalePerCard { get; set; }

		/// <summary>
		/// カードのサムネイルを表示するビュー.
		/// </summary>
		public BraleZo.ReversiD.Views.TableView CardTableView { get; private set; }

		/// <summary>
		/// Passed to every CardThumbnail.Create as its enabled flag.
		/// </summary>
		protected bool mEnabledCardFlag;

		/// <summary>
		/// The cards shown; its Count is the cell count and its SortOrder decides how thumbnails
		/// are drawn.
		/// </summary>
		protected ImmutableCardBoxModel mCardBox;

		/// <summary>
		/// Width and height are the scaled cell size set by BuildTable; x and y are overwritten by
		/// each DelegateCellRect call, so they hold the position of the last requested cell.
		/// </summary>
		protected Rect mRectPerCard;

		/// <summary>
		/// テーブルビュー作成.
		/// </summary>
		public CardBoxTableView (float clipWidth, float clipHeight, int maxCol = 4, bool enabledCardFlag = true)
		{
			ClipWidth		= clipWidth;
			ClipHeight		= clipHeight;
			mEnabledCardFlag = enabledCardFlag;
			MaxCol = maxCol;

			mRectPerCard = new Rect(0.0f, 0.0f, 0.0f, 0.0f);
			ScalePerCard = 1.0f;

			// Changes a setting on the shared TextureManager instance, so it affects everything
			// that uses that manager, not only this view.
			pumpkin.swf.TextureManager.instance.dynamicMaterialPurgeTrigger = int.MaxValue;
		}

		public override void Destroy()
		{
			// Assumes BuildTable has run, since CardTableView is only assigned in AddTableView.
			CardTableView.Destroy();

			ScrollCallback = null;
			DelegateSelectCard = null;
			DelegateAppearCards = null;

			base.Destroy();
		}

		/// <summary>
		/// セルの描画領域の高さを取得する.
		/// </summary>
		/// <value>The height of the card rect.</value>
		public float CardRectHeight {
			get {
				// Scaled cell height including the bottom margin; zero until BuildTable runs.
				return mRectPerCard.height;
			}
		}

		/// <summary>
		/// 指定した場所のサムネイルを更新する
		/// </summary>
		/// <param name="index">Index.</param>
		public void ReloadThumbnailAtIndex( int index )
		{
			// Only visible cells are checked, so an index scrolled out of view is left alone and
			// gets fresh data when its cell is next created or reused.
			foreach( var thumbnail in VisibleThumbnails )
			{
				if( thumbnail.Index == index)
				{
					UpdateCard(index, thumbnail);
				}
			}
		}
		/// <summary>
		/// 表示されているサムネイルを全て取得する。
		/// </summary>
		/// <returns>The thumbnail list.</returns>
		public CardThumbnail[] VisibleThumbnails {
			get {
				var visibleCells = CardTableView.VisibleCells;
				var visibleThumbnails = new CardThumbnail[visibleCells.Count];

				int i = 0;
				foreach( var v in visibleCells)
				{
					// An entry is null when the cell is not a CardThumbnail.
					visibleThumbnails[i++] = v as CardThumbnail;
				}

				return visibleThumbnails;
			}
		}

		public CardThumbnail ThumbnailAtIndex( int index )
		{
			// Null when the cell found is not a CardThumbnail.
			return CardTableView.CellAtIndex (index) as CardThumbnail;
		}

		/// <summary>
		/// TableViewを構築する。
		/// </summary>
		/// <returns>The table.</returns>
		/// <param name="cardBox">Card box.</param>
		public void BuildTable(ImmutableCardBoxModel cardBox, float marginRightPerCard = 20.0f, float marginBottomPerCard = 10.0f,
			float tablePaddingLeft = 40.0f, float tablePaddingTop = 40.0f, float tablePaddingBottom = 40.0f)
		{
			// Padding is scaled with the cards so the grid keeps its proportions at any
			// ScalePerCard.
			this.PaddingTop = tablePaddingTop * ScalePerCard;
			this.PaddingBottom = tablePaddingBottom * ScalePerCard;
			this.PaddingLeft = tablePaddingLeft * ScalePerCard;

			var imageSize_x = 217;
			var imageSize_y = 190;

			// With the default margins and ScalePerCard 1.0 a cell is 237 by 200; at 0.5 it
			// becomes 118.5 by 100.
			mRectPerCard.width = imageSize_x + marginRightPerCard;
			mRectPerCard.height = imageSize_y + marginBottomPerCard;

			mRectPerCard.width *= ScalePerCard;
			mRectPerCard.height *= ScalePerCard;

			this.mCardBox = cardBox;

			// ScalePerCard must be set before this call, because the scaled sizes are fixed here
			// and CreateCard reads it too.
			ReloadTable();
		}

		/// <summary>
		/// テーブルビューを構築する.
		/// </summary>
		public void ReloadTable() {
			// Builds a new TableView from scratch instead of refreshing the existing one.
			AddTableView();
		}

		/// <summary>
		/// 現在表示されているサムネイルをリロードします
		/// </summary>
		public void ReloadVisibleThumbnails()
		{
			// Content height is recomputed first so a changed card count is reflected before cells
			// are redrawn.
			this.UpdateContentSize();
			this.CardTableView.ReloadVisibleCells();
		}

		/// <summary>
		/// セルの数を取得.
		/// </summary>
		/// <returns>The number of cells.</returns>
		private int DelegateNumOfCells() {
			return mCardBox.Count;
		}

		/// <summary>
		/// 指定したインデックスの矩形領域を取得.
		/// </summary>
		/// <param name="index">Index.</param>
		public Rect DelegateCellRect(int index) {

			// Rect is a struct, so the caller gets a copy, and later calls that move mRectPerCard
			// leave rectangles already returned unchanged.
			var cellPosition = CalculateCellPosition(index);

			mRectPerCard.x = cellPosition.x;
			mRectPerCard.y = cellPosition.y;

			return mRectPerCard;
		}

		/// <summary>
		/// 指定したインデックス版のセルを作成.
		/// </summary>
		/// <returns>The cell.</returns>
		/// <param name="index">Index.</param>
		/// <param name="reuse_cell">Reuse cell.</param>
		private pumpkin.display.DisplayObject DelegateCreateCell(int index, object reuse_cell)
		{
			CardThumbnail thumbnail = null;

			// A new thumbnail is made only when the TableView offers none to reuse; either way its
			// Index and contents are reset for this position.
			if (reuse_cell == null)
			{
				thumbnail = CreateCard(index);
			}
			else
			{
				thumbnail = reuse_cell as CardThumbnail;
			}

			thumbnail.Index = index;

			UpdateCard(index, thumbnail);

			return thumbnail;
		}

		/// <summary>
		/// カードの情報を更新する。
		/// DelegateCreateCellでサムネイルが新規に作成されたり、リユースされると
		/// このメソッドが呼ばれる。
		/// 再度描画したりする場合、ReloadVisibleThumbnailsを使用するとこのメソッドが呼ばれる。
		/// </summary>
		/// <param name="index">Index.</param>
		/// <param name="thumbnail">Thumbnail.</param>
		protected virtual void UpdateCard(int index, CardThumbnail thumbnail)
		{
			// Null for indices outside the card box, and that null is passed on to
			// thumbnail.Update.
			var card = GetCardByIndex(index);

			if( thumbnail != null )
			{
				// Both skill sorts are drawn with SKILL_AND_COMBO; any other sort order is passed
				// to the thumbnail as is.
				if( mCardBox.SortOrder == CardSort.SKILL1 || mCardBox.SortOrder == CardSort.SKILL2 )
				{
					thumbnail.Update(card, CardSort.SKILL_AND_COMBO);
				}
				else
				{
					thumbnail.Update(card, mCardBox.SortOrder);
				}

				if( DelegateAppearCards != null )
				{
					DelegateAppearCards(this, index, thumbnail);
				}
			}
		}

		/// <summary>
		/// カードサムネイルを作成する。
		/// </summary>
		/// <param name="index">Index.</param>
		protected virtual CardThumbnail CreateCard( int index )
		{
			// カードが選択されたときのActionを用意.
			Action<CardThumbnail> selectCardCallback = delegate( CardThumbnail sender ) {

				// カードが選択された時はカードの情報を持った外部のメソッド（今回はマイカードメインの関数）に
				// つんだ処理をキックしてもらう。
				if( DelegateSelectCard != null )
				{
					// sender.Index is read at tap time, so a reused thumbnail reports the index it
					// currently shows.
					DelegateSelectCard.Invoke(this, sender.Index, sender);
				}
			};

			var thumbnail = CardThumbnail.Create(selectCardCallback, mEnabledCardFlag, false);
			// A thumbnail is scaled once, when it is created; reused ones keep that scale.
			this.Scale (thumbnail, ScalePerCard);

			return thumbnail;
		}

		protected ImmutableCardModel GetCardByIndex( int index )
		{
			// Guards against indices beyond the card box, including -1, returning null instead of
			// indexing.
			if (index < 0 || index >= mCardBox.Count)
			{
				return null;
			}

			return mCardBox [index];
		}

		/// <summary>
		/// TableViewをAddChildする.
		/// </summary>
		private void AddTableView() {

			// Removing first keeps a single TableView as a child and destroys the old one before
			// its replacement is made.
			RemoveTableView();

			CardTableView = new TableView(ClipWidth, ClipHeight, this.PaddingTop, this.PaddingBottom, this.PaddingLeft);

			// Index 0 places the table behind every other child of this view.
			this.addChildAt(CardTableView, 0);

			// 絶対に描画しなければならない情報を伝達
			CardTableView.DelegateNumOfCells = DelegateNumOfCells;
			CardTableView.DelegateCellRect = DelegateCellRect	;
			CardTableView.DelegateCreateCell = DelegateCreateCell;

			// スクロールしたときに呼ばれるメソッドをセット.
			CardTableView.ScrollCallback = OnScroll;

			// 表示されているカードを描画.
			UpdateContentSize();
			// The delegates and the content size must be set before this call, since cells are
			// counted, placed and created through them.
			CardTableView.ReloadVisibleCells();

			// Puts the scroll bar at the right edge of the clip area.
			CardTableView.ScrollBarX = ClipWidth;
		}

		/// <summary>
		/// TableViewをRemoveする.
		/// </summary>
		private void RemoveTableView() {

			if (CardTableView != null)
			{
				CardTableView.Destroy();
				this.removeChild(CardTableView);
				CardTableView = null;
			}
		}

		/// <summary>
		/// テーブルのコンテンツサイズを更新する。
		/// </summary>
		private void UpdateContentSize() {

			var contentSize = CardTableView.ContentSize;

			// 垂直スクロールだけなので、高さだけ取得すればいい。
			var rect = DelegateCellRect(DelegateNumOfCells() - 1);
			// Table height is the bottom edge of the last cell: with 10 cards, 4 per row and
			// 200-high cells, index 9 sits at row 2, y 400, giving 600. An empty box asks for
			// index -1, which maps to the origin, giving one cell height.
			contentSize.y = rect.yMax;

			CardTableView.ContentSize = contentSize;
		}

		/// <summary>
		/// インデックスから座標を求める。
		/// </summary>
		/// <returns>The cell position.</returns>
		/// <param name="index">Index.</param>
		private Vector2 CalculateCellPosition(int index) {

			if( index < 0)
			{
				return Vector2.zero;
			}

			// Row-major order: with MaxCol 4 and 237 by 200 cells, index 5 is column 1, row 1, at
			// (237, 200). index / MaxCol is already integer division, so FloorToInt receives a
			// whole number.
			int col = index % MaxCol;
			int row = Mathf.FloorToInt(index / MaxCol);

			return new Vector2(col * mRectPerCard.width, row * mRectPerCard.height);
		}

		/// <summary>
		/// コンテンツがスクロールされた時のイベント.
		/// </summary>
		/// <param name="now">Now.</param>
		private void OnScroll(float now) {

			// Scrolling down gives a negative offset, which is made positive; a positive offset
			// counts as 0. With 200-high cells and offset -450, 450 / 200 floors to row 2, so
			// StartIndex becomes 8 when MaxCol is 4.
			float newNow = (now > 0) ? 0 : now * -1;

			// インデックスを算出
			int index = Mathf.FloorToInt(newNow / mRectPerCard.height);

			// 先頭インデックスを更新
			CardTableView.StartIndex = index * MaxCol;

			// The callback gets the raw offset, not the converted row.
			if (ScrollCallback != null) {
				ScrollCallback(now);
			}
		}
	}
}
