/*
 * Lists battle helpers in a scrolling TableView, below a header text clip that scrolls with the
 * rows. The table gets the row count, row rects and row cells through three delegates backed by
 * the helper list model. Cells are created or reused and then refreshed at their index. A tap on a
 * cell reports this view, the helper's index and false, while a tap on the cell's skill-detail
 * control reports true. The header must be built before the table is filled, because its height
 * sets the offset that every row rect adds.
 */
using System;
using pumpkin.display;
using pumpkin.events;
using pumpkin.text;
using UnityEngine;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;
using BraleZo.ReversiD.Models;

namespace BraleZo.ReversiD.Main.Views.Battle
{
	/// <summary>
	/// ヘルパーリスト表示UIクラスです。
	/// </summary>
	public class HelperListView : AppDisplayObjectContainer
	{
		/// <summary>
		/// 選択コールバック
		/// No1: 選択UI
		/// No2: 選択したヘルパーのインデックス
		/// No3: スキル詳細を開くか
		/// </summary>
		protected Action<HelperListView, int, bool> mSelectedCallback;
		
		/// <summary>
		/// ヘルパーリストモデル
		/// </summary>
		private ImmutableBattleHelperListModel mHelperList;
		
		/// <summary>
		/// 余白を除いたコンテンツの矩形
		/// </summary>
		private Rect mContentRect;
		
		/// <summary>
		/// ヘルパーセルの矩形
		/// </summary>
		private Rect mCellPerRect;
		
		/// <summary>
		/// リサイズスケール
		/// </summary>
		private float mResizedScale;
		
		/// <summary>
		/// ヘルパーセルの開始位置
		/// </summary>
		private float mStartCellY;
		
		/// <summary>
		/// クリック時のSE再生を行うか
		/// </summary>
		private string mSeClickEnabled;
		
		/// <summary>
		/// ヘッダー文章（ヘルパー設定テキスト）
		/// </summary>
		private MovieClip mHeaderText_mc;
		
		/// <summary>
		/// テーブルビュー
		/// </summary>
		private TableView mTableView_mc;
		
		public HelperListView(ImmutableBattleHelperListModel helperList,  Action<HelperListView, int, bool> selectedCallback)
		{
			this.mHelperList = helperList;
			this.mSelectedCallback = selectedCallback;
			
			// The content rect and scale come from the layout constants for the area outside the
			// tab and nav bars.
			this.mContentRect = LayoutUtils.RECT_EXCLUDE_TAB_NAV_BAR;
			this.mResizedScale = LayoutUtils.SCALE_X_EXCLUDE_TAB_NAV_BAR;
			this.mCellPerRect = HelperCell.CELL_RECT;
			this.mCellPerRect.width = this.mCellPerRect.width * this.mResizedScale;
			this.mCellPerRect.height = this.mCellPerRect.height * this.mResizedScale;
			// The cell is scaled and then centred horizontally, e.g. a 768-wide content and a
			// 700-wide scaled cell give x = 34.
			this.mCellPerRect.x = (this.mContentRect.width - this.mCellPerRect.width) * 0.5f ;
			
			this.AddChildren();
			this.Layout();
		}
		
		/// <summary>
		/// インスタンスを破棄します。
		/// </summary>
		public override void Destroy()
		{
			// The table is removed before the base teardown runs.
			this.RemoveTable();
			
			base.Destroy();
		}
		
		/// <summary>
		/// クリック時のSE再生を行うかを設定します。
		/// </summary>
		/// <param name="seClickEnabled">クリック時のSE再生を行うか</param>
		public void SetSeClickEnabled(string seClickEnabled)
		{
			mSeClickEnabled = seClickEnabled;
			
			// Only a non-empty value is pushed to cells that already exist; cells made later pick
			// it up in CreateHelperCell. A null or empty value leaves existing cells unchanged.
			if (!string.IsNullOrEmpty(mSeClickEnabled) && mTableView_mc != null)
			{
				for (int i = 0, dataCount = mTableView_mc.Cells.Count; i < dataCount; i++)
				{
					HelperCell item = (HelperCell)mTableView_mc.Cells[i];
					item.SeClickEnabled = mSeClickEnabled;
				}
			}
		}
		
		/// <summary>
		///個数を返します。
		/// </summary>
		private int DelegateNumOfCells()
		{
			return mHelperList.Count;
		}
		
		/// <summary>
		/// 表示矩形を返します。
		/// </summary>
		/// <param name="index">UIの ID</param>
		private Rect DelegateCellRect(int index)
		{
			// Rows start below the header at y = index × row height + mStartCellY, e.g. a row
			// height of 150 and a start of 120 put index 2 at 420.
			this.mCellPerRect.y = index * this.mCellPerRect.height + this.mStartCellY;
			return this.mCellPerRect;
		}
		
		/// <summary>
		/// 表示対象を返します。
		/// </summary>
		/// <param name="index">UIの ID</param>
		/// <param name="reuseCell">再利用UI</param>
		private DisplayObject DelegateCreateCell(int index, object reuseCell)
		{
			HelperCell helperCell = null;
			if (reuseCell == null)
			{
				helperCell = this.CreateHelperCell();	
			}
			else
			{
				// A reused cell keeps the scale and click setting it was created with.
				helperCell = reuseCell as HelperCell;
			}
			
			// The index is set before Update, so both tap callbacks report the row this cell now
			// shows.
			helperCell.Index		= index;
			ImmutableBattleHelperModel model = mHelperList[index];
			helperCell.Update(model);
			
			return helperCell;
		}

		/// <summary> mc のリサイズとレイアウトを実行します。 </summary>
		protected override void Layout()
		{
			base.Layout();
		}
		
		/// <summary>
		/// ヘルパーセルを生成します。
		/// </summary>
		protected virtual HelperCell CreateHelperCell()
		{
			HelperCell cell = new HelperCell(sender => {
				// The false flag marks a tap on the cell itself rather than on its skill detail.
				mSelectedCallback(this, sender.Index, false);
			}, sender => {
				//スキル詳細クリック
				mSelectedCallback(this, sender.Index, true);
			});
			
			// Only newly created cells pass through here, so each cell is scaled once.
			Scale(cell, this.mResizedScale);
			
			//クリック時のSE再生を行うかを設定
			if (!string.IsNullOrEmpty(this.mSeClickEnabled))
			{
				cell.SeClickEnabled = this.mSeClickEnabled;
			}
			
			return cell;
		}
		
		/// <summary>
		/// 子ディスプレイオブジェクトを追加します。
		/// </summary>
		private void AddChildren()
		{
			this.AddAsset();
			this.AddTableView();
		}
		
		/// <summary>
		/// ヘッダー文章（ヘルパー設定テキスト）表示像を生成します。
		/// </summary>
		private MovieClip CreateHeaderText()
		{
			MovieClip headerText = LinkageSWF.CreateMovieClip(LinkageSWF.QUEST, "HelperText");
			// The header spans 85% of the content width, and scaleY copies scaleX to keep its
			// proportions.
			headerText.width = this.mContentRect.width * 0.85f;
			headerText.scaleY = headerText.scaleX;
			// The header's x is set to the middle of the content width.
			headerText.x = this.mContentRect.width * 0.5f;
			float height = headerText.height * headerText.scaleX;
			// The header's y is half its computed height plus 5.
			headerText.y = height * 0.5f + 5;
			// Rows begin 40 × scale below the header height, e.g. a height of 80 at scale 0.75
			// gives 80 + 30 = 110.
			this.mStartCellY = height + 40f * this.mResizedScale;
			return headerText;
		}
		
		/// <summary>
		/// TableViewを追加します。
		/// </summary>
		private void AddTableView()
		{
			// 前面に表示するため先に作成する。
			mHeaderText_mc = CreateHeaderText();

			// テーブルビュー生成
			mTableView_mc = new TableView(
				this.mContentRect.width,
				this.mContentRect.height, 30f * this.mResizedScale, 30f * this.mResizedScale, 0f
			);
			this.mTableView_mc.x = this.mContentRect.x;
			this.mTableView_mc.y = this.mContentRect.y;
			
			// デリゲート
			// 行数
			mTableView_mc.DelegateNumOfCells = DelegateNumOfCells;
			// 行のサイズ
			mTableView_mc.DelegateCellRect = DelegateCellRect;
			// 行の内容
			mTableView_mc.DelegateCreateCell = DelegateCreateCell;
			
			// mc 全体を TableView で上書き
			mAsset_mc.addChild(mTableView_mc);
			
			//　最下段のY位置 + クリックエリア幅にスクロール限界点を設定
			Vector2 contentSize = mTableView_mc.ContentSize;
			// The scroll limit is the last row's bottom edge and includes the mStartCellY set by
			// CreateHeaderText. With no helpers, index −1 gives exactly mStartCellY.
			contentSize.y = DelegateCellRect(mHelperList.Count - 1).yMax;
			mTableView_mc.ContentSize = contentSize;
			mTableView_mc.ReloadVisibleCells();
			
			//ヘッダー文章追加
			mTableView_mc.ScrollView.addChild(mHeaderText_mc);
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
	}
}
