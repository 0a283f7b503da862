/*
 * Shows an event area's stages as a scrolling TableView, one EventStageCell per stage, and reports
 * the tapped stage's index through the selection callback. The table asks this view for the row
 * count, each row's rect and each row's cell through three delegates. Cells are created on demand
 * or reused, then refreshed from the area model. Each cell shows the stage's current stamina cost
 * and is flagged when the user's stamina is below that cost. A clock tick handler watches the
 * half-stamina bonus and, once it is not active, stops listening and refreshes the visible cells.
 */
using System;
using pumpkin.display;
using pumpkin.events;
using pumpkin.text;
using pumpkin.utils;
using UnityEngine;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main.Helpers;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.UIControls;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;

namespace BraleZo.ReversiD.Main.Views.Battle
{
	/// <summary>
	/// イベント用ステージ一覧表示クラスです。
	/// </summary>
	public class EventStageListView : AppDisplayObjectContainer
	{
		/// <summary>
		/// 選択コールバック
		/// </summary>
		protected Action<int> mSelectedCallback;
	
		/// <summary>
		/// クエストグループモデル
		/// </summary>
		private ImmutableBattleAreaModel mArea;
			
		/// <summary>
		/// テーブルビュー表示開始Y座標
		/// </summary>
		private float mTableStartY;
		
		/// <summary>
		/// クリック時のSE再生を行うか
		/// </summary>
		private string mSeClickEnabled;
		
		/// <summary>
		/// リサイズスケール
		/// </summary>
		private float mResizedScale;

		/// <summary>
		/// セル毎の矩形
		/// </summary>
		private UnityEngine.Rect mRectPerCell;

		/// <summary>
		/// テーブルビュー
		/// </summary>
		private TableView mTableView_mc;

		/// <summary>
		/// constructor
		/// </summary>
		public EventStageListView(ImmutableBattleAreaModel area, float tableStartY, Action<int> selectedCallback)
		{
			mArea = area;
			mTableStartY = tableStartY;
			mSelectedCallback = selectedCallback;
			AddChildren();
			// Layout runs before AddTableView, so the table and the scale it computes are created
			// after the base layout.
			Layout();
			this.AddTableView();
			
			// This registration is undone in Destroy, and also by OnTick itself once the bonus is
			// no longer active.
			APIClock.Instance.RegisterTickEvent(this.OnTick);
		}

		/// <summary>
		/// インスタンスを破棄します。
		/// </summary>
		public override void Destroy()
		{
			// Unregistering first means no tick can reach the view while the table is being torn
			// down.
			APIClock.Instance.UnregisterTickEvent(this.OnTick);
		
			RemoveTable();
			base.Destroy();
		}
		
		/// <summary>
		/// クリック時のSE再生を行うかを設定します。
		/// </summary>
		/// <param name="seClickEnabled">クリック時のSE再生を行うか</param>
		public void SetSeClickEnabled(string seClickEnabled)
		{
			mSeClickEnabled = seClickEnabled;

			// Only a non-empty value is pushed to cells that already exist, and cells made later
			// pick it up in CreateStageCell. A null or empty value is stored but leaves existing
			// cells unchanged.
			if (!string.IsNullOrEmpty(mSeClickEnabled) && mTableView_mc != null)
			{
				for (int i = 0, dataCount = mTableView_mc.Cells.Count; i < dataCount; i++)
				{
					EventStageCell item   = (EventStageCell)mTableView_mc.Cells[i];
					item.SeClickEnabled = mSeClickEnabled;
				}
			}
		}

		/// <summary> mc の数を返します。 </summary>
		private int DelegateNumOfCells()
		{
			return mArea.StageCount;
		}

		/// <summary> mcの矩形を返します。 </summary>
		/// <param name="index">mc の ID</param>
		private Rect DelegateCellRect(int index)
		{
			// Rows are stacked from y 0 at the padded row height, e.g. with a row height of 100,
			// index 3 sits at y 300. The shared rect is changed and then returned by value, so
			// each caller gets its own copy.
			mRectPerCell.y = index * mRectPerCell.height;
			return mRectPerCell;
		}

		/// <summary> mc のインスタンスを返します。 </summary>
		/// <param name="index">mc の ID</param>
		/// <param name="reuseCell">再利用mc</param>
		private DisplayObject DelegateCreateCell(int index, object reuseCell)
		{
			EventStageCell item = null;
			if (reuseCell == null)
			{
				item = this.CreateStageCell();
			} else {
				// A reused cell keeps the scale and click setting it was created with; only its
				// content is refreshed below.
				item = reuseCell as EventStageCell;
			}
			UpdateCell(item, index);

			return item;
		}
		
		/// <summary>
		/// セルを更新します。
		/// </summary>
		private void UpdateCell(EventStageCell cell, int index)
		{
			ImmutableBattleStageModel model = mArea[index];
			cell.Index = index;
			// The cost is recomputed on every update, so it reflects whatever bonus is in force at
			// that moment.
			int statementNow = EventBattleHelper.GetEventStageStaminaNow(mArea, index);
			cell.Update(mArea.EventType, model, statementNow);
			// The flag is set only when stamina is strictly below the cost, e.g. 10 stamina
			// against a cost of 12.
			cell.IsTooShortStamina = UserManager.Instance.User.CurrentStamina < statementNow;
		}
		
		/// <summary>
		/// 状態表示セルを更新します。
		/// </summary>
		private void UpdateVisibleCell()
		{
			mTableView_mc.VisibleCells.ForEach(cell => {
				EventStageCell eventStageCell = cell as EventStageCell;
				// Each visible cell is refreshed at the index it currently shows.
				this.UpdateCell(eventStageCell, eventStageCell.Index);
			});
		}

		/// <summary> mc のリサイズとレイアウトを実行します。 </summary>
		protected override void Layout()
		{
			base.Layout();
		}

		/// <summary>
		/// ステージセルを生成します。
		/// </summary>
		protected virtual EventStageCell CreateStageCell()
		{
			// The callback reads sender.Index at tap time, so a reused cell reports the row it now
			// shows.
			EventStageCell cell = new EventStageCell(sender => {
				mSelectedCallback(sender.Index);
			});
			
			// mResizedScale is set in AddTableView before any cell is requested, so every new cell
			// gets the content scale.
			Scale(cell, mResizedScale);
			
			//クリック時のSE再生を行うかを設定
			if (!string.IsNullOrEmpty(mSeClickEnabled))
			{
				cell.SeClickEnabled = mSeClickEnabled;
			}
			
			return cell;
		}

		#region Children

		/// <summary>
		/// 子ディスプレイオブジェクトを追加します。
		/// </summary>
		private void AddChildren()
		{
			this.AddAsset();
		}

		private void AddTableView()
		{
			Rect rectExcludeTitleTabBottomNav = LayoutUtils.CalculateContentRect(mTableStartY, LayoutUtils.TAB_BAR_H);
			mResizedScale  = rectExcludeTitleTabBottomNav.width / 1024f;

			mRectPerCell = EventStageCell.CELL_RECT;
			// Five units of spacing are added to the row height before scaling, so rows end up 5 ×
			// scale apart.
			mRectPerCell.height += 5f;
			// Width and height are scaled together, e.g. a 768-wide content gives scale 0.75, a
			// 900-wide cell becomes 675, and it is centred at x = (768 − 675) / 2 = 46.5.
			mRectPerCell.width  *= mResizedScale;
			mRectPerCell.height *= mResizedScale;
			// TableView の横幅は、リサイズ後である rectExcludeTitleTabBottomNav.width になるので、
			// cell の x が統一されるように、cell の横幅のリサイズ前と後との差分の
			// 半分だけ cell.x を右へシフトさせる
			mRectPerCell.x = (rectExcludeTitleTabBottomNav.width  - mRectPerCell.width)*0.5f;

			mTableView_mc = new TableView(rectExcludeTitleTabBottomNav.width, rectExcludeTitleTabBottomNav.height, 30f * mResizedScale, 0f, 0f);
			mTableView_mc.x = rectExcludeTitleTabBottomNav.x;
			mTableView_mc.y = rectExcludeTitleTabBottomNav.y;

			// デリゲート
			// 行数
			mTableView_mc.DelegateNumOfCells = DelegateNumOfCells;
			// 行のサイズ
			mTableView_mc.DelegateCellRect = DelegateCellRect;
			// 行の内容
			mTableView_mc.DelegateCreateCell = DelegateCreateCell;

			// mc 全体を TableView で上書き
			mAsset_mc.addChildAt(mTableView_mc, 0);
			
			
			//　最下段のY位置 + クリックエリア幅にスクロール限界点を設定
			Vector2 contentSize = mTableView_mc.ContentSize;
			// The scroll limit is the bottom of the last row; with no stages, index −1 gives y =
			// −height, so the limit becomes 0.
			contentSize.y = DelegateCellRect(mArea.StageCount - 1).yMax;
			mTableView_mc.ContentSize = contentSize;
			mTableView_mc.ReloadVisibleCells();
			mTableView_mc.MaskEnabled = true;
		}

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

		#region Async
	
		/// <summary>
		/// ティックイベント
		/// </summary>
		/// <param name="sender">送信元</param>
		/// <param name="args">ティック引数</param>
		private void OnTick(object sender, APIClockEventArgs args)
		{
			// This check runs on every tick, and nothing changes while the bonus is active.
			bool half = EventBattleHelper.ExistHalfStaminaBonusNow(mArea.BonusList);
			if(!half)
			{
				// Unregistering before the refresh means the cells are redrawn once: when the
				// bonus ends, or on the first tick if no bonus was active.
				APIClock.Instance.UnregisterTickEvent(this.OnTick);
			
				this.UpdateVisibleCell();
			}
		}

		#endregion
	}
}
