/*
 * Shows a ranking list in a scrolling TableView, or an empty-ranking text clip when the list is
 * null or has no entries. Rows come from the ranking model through three table delegates, and
 * tapping a row passes its index to the selection callback. During the RESULT term a note clip is
 * placed at the top of the scroll content and the rows are pushed down below it. The scroll
 * position can be read and set from outside; with no table, ScrollY returns 0 and ScrollTo does
 * nothing.
 */
using System;
using pumpkin.display;
using pumpkin.events;
using pumpkin.text;
using UnityEngine;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;

namespace BraleZo.ReversiD.Main.Views.Battle
{
	/// <summary>
	/// ランキングのリストを表示するビューです。
	/// </summary>
	public class RankingListView : AppDisplayObjectContainer
	{
		/// <summary>
		/// 開催期間
		/// </summary>
		private BattleScheduleTerm mTerm;
	
		/// <summary>
		/// ランキングリスト表示データ
		/// </summary>
		private ImmutableRankingListModel mRankingList;
		
		/// <summary>
		/// Cell が選択された時に呼ばれるハンドラ
		/// </summary>
		private Action<int> mSelectedCallback;
		
		/// <summary>
		/// リサイズスケール
		/// </summary>
		private float mResizedScale;
		
		/// <summary>
		/// 余白を除いたコンテンツの矩形
		/// </summary>
		private Rect mContentRect;
		
		/// <summary>
		/// セル毎の矩形
		/// </summary>
		private Rect mRectPerCell;
		
		/// <summary>
		/// セルの表示開始位置Y座標
		/// </summary>
		private float mStartCellPositionY;
		
		/// <summary>
		/// テーブルビュー
		/// </summary>
		private TableView mTableView_mc;

		/// <summary>
		///リストが表示できない場合に表示される「現在はランキングがありません。」
		/// </summary>
		private MovieClip mEmptyText_mc;
		
		/// <summary>
		/// リストの上に表示される「まだ簡単に上位にくることができます。次はあなたかも!?」
		/// </summary>
		private MovieClip mHeaderNote_mc;

		/// <summary>
		/// constructor
		/// </summary>
		/// <param name="term">開催期間</param>
		/// <param name="rankingList">ランキングデータ（上から順に格納されている）</param>
		public RankingListView(BattleScheduleTerm term, ImmutableRankingListModel rankingList, Action<int> selectedCallback)
		{
			mTerm = term;
			mRankingList     = rankingList;
			mSelectedCallback = selectedCallback;

			mContentRect = LayoutUtils.RECT_EXCLUDE_TAB_NAV_BAR;
			mResizedScale = LayoutUtils.SCALE_X_EXCLUDE_TAB_NAV_BAR;
			
			this.mRectPerCell = RankingCell.CELL_RECT;
			this.mRectPerCell.width = this.mRectPerCell.width * this.mResizedScale;
			this.mRectPerCell.height = this.mRectPerCell.height * this.mResizedScale;
			// The scaled cell is centred in the content width, e.g. 768 and 700 give x = 34.
			this.mRectPerCell.x = (this.mContentRect.width - this.mRectPerCell.width) * 0.5f ;

			this.AddChildren();
			this.Layout();
		}

		/// <summary>
		/// インスタンスを破棄します。
		/// </summary>
		public override void Destroy()
		{
			this.RemoveTable();
			this.mRankingList     = null;
			this.mSelectedCallback = null;
			
			base.Destroy();
		}
		
		/// <summary>
		/// 一覧を指定位置までスクロールさせます。
		/// </summary>
		/// <param name="toY">指定Y座標</param>
		public void ScrollTo(float toY)
		{
			if(mTableView_mc != null)
			{
				// This call is ignored when the list is empty, because no table is created in that
				// case.
				mTableView_mc.ScrollY = toY;
			}
		}
		
		/// <summary>
		/// スクロール領域のY座標取得します。
		/// </summary>
		/// <returns>スクロール領域のY座標</returns>
		public float ScrollY
		{
			get
			{
				// Returns 0 when there is no table.
				return (mTableView_mc == null) ? 0 : mTableView_mc.ScrollY;
			}
		}

		/// <summary> mc の数を返します。 </summary>
		private int DelegateNumOfCells()
		{
			return mRankingList.Count;
		}

		/// <summary> mcの矩形を返します。 </summary>
		/// <param name="index">mc の ID</param>
		private Rect DelegateCellRect(int index)
		{
			// mStartCellPositionY stays 0 unless the RESULT note was added, e.g. a start of 112.5
			// and a row height of 100 put index 1 at 212.5.
			mRectPerCell.y = index*mRectPerCell.height + mStartCellPositionY;
			return mRectPerCell;
		}

		/// <summary> mc のインスタンスを返します。 </summary>
		/// <param name="index">mc の ID</param>
		/// <param name="reuseCell">再利用mc</param>
		private DisplayObject DelegateCreateCell(int index, object reuseCell)
		{
			RankingCell item = null;
			if(reuseCell == null)
			{
				// The callback reads sender.Index at tap time, so a reused cell reports the row it
				// now shows.
				item = new RankingCell(sender => {
					mSelectedCallback(sender.Index);
				});
				
				// Only new cells are scaled; a reused cell already carries its scale.
				Scale(item, mResizedScale);
			}
			else
			{
				item = reuseCell as RankingCell;
			}

			ImmutableRankingModel model = mRankingList[index];
			// The index is set before Update so taps report the row being shown.
			item.Index = index;
			item.Update(model);
			return item;
		}

		#region Layout
		
		/// <summary> mc のリサイズとレイアウトを実行します。 </summary>
		protected override void Layout()
		{
			base.Layout();

			// The empty text and the table are never both created, and the note exists only with
			// the table, so each block runs only for the clip that exists.
			if(mEmptyText_mc != null)
			{
				Scale(mEmptyText_mc, mResizedScale);
				// The empty text is placed at the content rect's centre.
				mEmptyText_mc.x = mContentRect.center.x;
				mEmptyText_mc.y = mContentRect.center.y;
			}
			
			if(mHeaderNote_mc != null)
			{
				Scale(mHeaderNote_mc, mResizedScale);
			}
		}
		#endregion

		#region Children
		/// <summary>
		/// 子ディスプレイオブジェクトを追加します。
		/// </summary>
		private void AddChildren()
		{
			this.AddAsset();

			// Null and empty lists both take the empty-text path, so the table is built only when
			// there is at least one entry.
			if(mRankingList == null || mRankingList.Count == 0) 
			{
				AddEmptyText();
			}
			else
			{
				AddTableView();
			}
		}
		
		/// <summary>
		/// ランクの一覧が表示できない場合に表示される「現在はランキングがありません。」SWFを追加します。
		/// </summary>
		private void AddEmptyText()
		{
			mEmptyText_mc = LinkageSWF.CreateMovieClip(LinkageSWF.BATTLE_COMMON, "TextEmptyRanking");
			mAsset_mc.addChild(mEmptyText_mc);
		}
		
		/// <summary>
		/// テーブルビューを生成し、表示物を追加します。
		/// </summary>
		private void AddTableView()
		{
			mTableView_mc = new TableView(
				mContentRect.width,
				mContentRect.height, 30f * mResizedScale, 30f * mResizedScale, 0f
			);
			mTableView_mc.x = mContentRect.x;
			mTableView_mc.y = mContentRect.y;
			
			// デリゲート
			// 行数
			mTableView_mc.DelegateNumOfCells = DelegateNumOfCells;
			// 行のサイズ
			mTableView_mc.DelegateCellRect = DelegateCellRect;
			// 行の内容
			mTableView_mc.DelegateCreateCell = DelegateCreateCell;

			// mc 全体を TableView で上書き
			mAsset_mc.addChild(mTableView_mc);

			// The note is added before ReloadTable because it sets mStartCellPositionY, which the
			// content size and every row rect use.
			AddHeaderNoteIfRequired();
			ReloadTable();
		}

		/// <summary>
		/// リストの上に表示される「まだ簡単に上位にくることができます。次はあなたかも!?」SWFを生成し、表示物を追加します。
		/// </summary>
		private void AddHeaderNoteIfRequired()
		{
			// The note appears only in the RESULT term; otherwise the rows start at y 0.
			if(mTerm != BattleScheduleTerm.RESULT)
			{
				return;
			}
			
			mHeaderNote_mc = LinkageSWF.CreateMovieClip(LinkageSWF.BATTLE_COMMON, "TextRankingNote");
			Scale(mHeaderNote_mc, mResizedScale);
			// The note is added to the table's scroll view, so it scrolls together with the rows.
			mTableView_mc.ScrollView.addChild(mHeaderNote_mc);
			
			float gap = 30 * mResizedScale;
			float cellGap = 40 * mResizedScale;

			mHeaderNote_mc.x = mContentRect.width  * 0.5f;
			float height = mHeaderNote_mc.height * 0.5f;
			mHeaderNote_mc.y = height + gap;

			// Example: at scale 0.75 with a scaled note height of 60, the half height is 30 and
			// the gap 22.5, so the note's y is 52.5 and the rows start at 52.5 + 30 + 30 = 112.5.
			mStartCellPositionY = mHeaderNote_mc.y + height + cellGap;

		}
		
		/// <summary>
		/// テーブルを更新します。
		/// </summary>
		private void ReloadTable()
		{
			Vector2 contentSize = mTableView_mc.ContentSize;
			// The scroll limit is the last row's bottom edge, including any note offset; on this
			// path the list has at least one entry.
			contentSize.y = DelegateCellRect(mRankingList.Count - 1).yMax;
			mTableView_mc.ContentSize = contentSize;
			mTableView_mc.ReloadVisibleCells();
		}

		/// <summary>
		/// テーブルを削除します。
		/// </summary>
		private void RemoveTable()
		{
			if (mTableView_mc != null)
			{
				// The table is destroyed, detached from the asset and nulled, so a repeated call
				// does nothing.
				mTableView_mc.Destroy();
				mAsset_mc.removeChild(mTableView_mc);
				mTableView_mc = null;
			}
		}
		#endregion
	}
}
