/*
 * Generic table-based select menu: rows come from SelectMenuInfoList, and the table view calls
 * DelegateNumOfCells, DelegateCellRect and DelegateCreateCell to size and fill cells from it.
 * Assigning the list runs Validate, which here keeps only the first checked radio row checked.
 * Tapping a row checks radio rows exclusively and reloads the table, or toggles a check box in
 * place. The index and info then go to SelectMenuCellCallback, and right-icon taps go to
 * SelectMenuCellRightIconCallback. Subclasses override the icon methods and GetCellHeight to
 * change row content and heights.
 */
using System.Collections.Generic;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Main.Views;
using System;
using System.Linq;
using BraleZo.ReversiD.Alerts;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.UIControls;
using BraleZo.ReversiD.Utils;
using pumpkin.display;
using UnityEngine;

namespace BraleZo.ReversiD.Main.Controllers
{
	/// <summary>
	/// アイコンを多くできる、テーブルビューのコントローラ
	/// </summary>
	public class SelectMenuViewController : AbstractSelectMenuViewController
	{
		/// <summary>
		/// Both receive the row index and that row's info from SelectMenuInfoList.
		/// </summary>
		public Action<int, ISelectMenuInfo> SelectMenuCellCallback;
		public Action<int, ISelectMenuInfo> SelectMenuCellRightIconCallback;

		// リストに含める各行
		List<ISelectMenuInfo> mSelectMenuList;
		public List<ISelectMenuInfo> SelectMenuInfoList
		{
			get { return mSelectMenuList; }
			// Validate is virtual, so an assignment made from a constructor runs the subclass
			// override before that subclass's constructor body has run.
			set
			{
				mSelectMenuList = value;
				Validate();
			}
		}

		public SelectMenuViewController(DisplayObjectContainer container)
			: base(container)
		{
		}

		public SelectMenuViewController(DisplayObjectContainer container, string title, List<ISelectMenuInfo> selectMenuInfoList) : this(container)
		{
			Title = title;
			SelectMenuInfoList = selectMenuInfoList;
		}

		public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
		{
			base.Appear(animated, destinationContent, navigationOptions);
		}

		public override void Disappear(bool animated)
		{
			base.Disappear(animated);
		}

		public override void Destroy()
		{
			base.Destroy();
		}

		/// <summary>
		/// チェックを全てはずす
		/// </summary>
		protected void UncheckAll()
		{
			// A null list is a no-op; cells show the change only after a reload, which
			// OnSelectReset performs.
			if (SelectMenuInfoList == null) return;
			SelectMenuInfoList.ForEach(i => i.Checked = false);
		}

		protected override void OnSelectReset()
		{
			base.OnSelectReset();

			// Subclasses uncheck rows before calling this, so the reload shows the cleared state
			// after ResetCallback has run.
			if (mTableView_mc != null)
			{
				mTableView_mc.ReloadVisibleCells();
			}
		}

		protected override void OnSelectClose()
		{
			base.OnSelectClose();
		}

		protected override void OnSelectComplete()
		{
			base.OnSelectComplete();
		}

		/// <summary>
		/// 各メニュー情報は正しいか検証
		/// </summary>
		protected override void Validate()
		{
			// Repairs radio state rather than rejecting it; stricter subclasses add their own
			// checks.
			CheckRadioButtons();
		}

		protected override DisplayObject CreateTitleIconAt(int index)
		{
			return null;
		}

		protected virtual float GetCellHeight(int index)
		{
			var rightIconsCount = GetRightIconsCountAtIndex(index);
			// Example: a scale of 1.5 and a base height of 100 give a row 150 high.
			return SelectMenuCell.GetHeight(rightIconsCount) * mResizedScale;
		}

		protected override int GetRightIconsCountAtIndex(int index)
		{
			return 0;
		}

		protected override List<DisplayObject> CreateRightIconListAtIndex(int index)
		{
			return null;
		}

		protected override MovieClip CreateRightIconButtonAtIndex(int index)
		{
			return null;
		}

		protected virtual void OnSelectRightIconButton(SelectMenuCell cell)
		{
			// Uses cell.Index, so it relies on cells having been bound by DelegateCreateCell.
			if (SelectMenuCellRightIconCallback != null) SelectMenuCellRightIconCallback(cell.Index, SelectMenuInfoList[cell.Index]);
		}

		protected virtual void OnSelectMenuCell(SelectMenuCell sender)
		{
			var cellIndex = sender.Index;

			// 選択した情報
			var selectInfo = SelectMenuInfoList[cellIndex];

			// Radio rows are exclusive, so a full reload is needed to redraw the rows that lost
			// their check.
			if (selectInfo.IsRadio)
			{
				// ラジオボタンの場合はチェックする
				selectInfo.Checked = true;

				// それ以外はアンチェック
				var other = SelectMenuInfoList.Where(i => i != selectInfo && i.IsRadio);
				// Only radio rows are cleared; check-box rows in the same list keep their state.
				foreach (var info in other)
				{
					info.Checked = false;
				}

				// 画面を更新
				mTableView_mc.ReloadVisibleCells();

			}
			else
			{
				// チェックボックスの場合は反転させる
				selectInfo.Checked = !selectInfo.Checked;

				// セルを更新
				sender.Checked = selectInfo.Checked;
			}

			// Runs after the state change, so the handler sees the new Checked value.
			if (SelectMenuCellCallback != null)
			{
				SelectMenuCellCallback(cellIndex, SelectMenuInfoList[cellIndex]);
			}
		}

		protected void ScrollByIndex(int index)
		{
			if (SelectMenuInfoList == null) return;
			// Out-of-range indexes are ignored.
			if (index < 0 || SelectMenuInfoList.Count <= index) return;

			var cellRect = DelegateCellRect(index);
			// DelegateCellRect has just set mCellPerRect.height to this cell's height; for
			// example, a cell at y 600 in a table 800 high with a row height of 100 gives ScrollY
			// = -300.
			mTableView_mc.ScrollY = -cellRect.y + mTableRect.height * 0.5f - mCellPerRect.height;
		}

		protected override int DelegateNumOfCells()
		{
			return SelectMenuInfoList.Count;
		}

		protected override Rect DelegateCellRect(int index)
		{
			// Each row's y is the sum of earlier row heights, recomputed on every call; for
			// example, heights 100 and 150 put row 2 at 250 plus mStartCellY.
			var rectY = 0f;
			for (int i = 0; i < index; i++)
			{
				rectY += GetCellHeight(i);
			}
			// Writes the shared template; the Rect returned is a struct copy, so later calls don't
			// alter earlier results, and x keeps the centred value from AddViews.
			mCellPerRect.y = rectY + mStartCellY;
			mCellPerRect.height = GetCellHeight(index);
			return mCellPerRect;
		}

		protected override DisplayObject DelegateCreateCell(int index, object reuseCell)
		{
			SelectMenuCell cell = null;
			// The table passes back an earlier cell for reuse; only new cells are created and
			// scaled.
			if (reuseCell == null)
			{
				cell = CreateSelectButtonCell();
			}
			else
			{
				cell = reuseCell as SelectMenuCell;
			}

			var info = SelectMenuInfoList[index];

			cell.Index = index;
			cell.ButtonEnabled = info.ButtonEnabled;
			cell.Title = info.Title;
			cell.Type = info.Type;
			cell.Checked = info.Checked;
			// Icons are recreated every time a cell is bound, so a reused cell shows the icons of
			// its new row.
			cell.TitleIcon = CreateTitleIconAt(index);
			cell.SetRightIcons(CreateRightIconListAtIndex(index));
			cell.SetRightIconButton(CreateRightIconButtonAtIndex(index), OnSelectRightIconButton);

			return cell;
		}

		private SelectMenuCell CreateSelectButtonCell()
		{
			// The cell's tap handler routes to OnSelectMenuCell with the cell itself.
			var sprite = new SelectMenuCell(sender => OnSelectMenuCell(sender as SelectMenuCell));
			sprite.Scale(sprite, mResizedScale);
			return sprite;
		}

		/// <summary>
		/// ラジオボタンのチェックが1つのみ選択されている状態かチェック
		/// </summary>
		private void CheckRadioButtons()
		{
			if (SelectMenuInfoList == null) return;

			// The first checked radio row wins; for example, with rows 1 and 3 checked, row 3 is
			// unchecked.
			var first = SelectMenuInfoList.FirstOrDefault(info => info.IsRadio && info.Checked);
			// With no radio row checked, nothing changes.
			if (first == null) return;
			foreach (var info in SelectMenuInfoList)
			{
				if (info.IsRadio && first != info)
				{
					info.Checked = false;
				}
			}
		}
	}
}
