/*
 * Shows missions in a tabbed list. A TabView picks a mission type from the model. A TableView
 * pulls cell count, cell rectangles and cell contents through the three Delegate methods, each
 * reading the currently selected tab. Update drives every refresh: it may swap the tab asset once
 * all beginner missions are done, updates the tabs, toggles the empty message, creates the table
 * on first use, resets group headers, reloads cells, recomputes content height, and refreshes
 * badges and new marks. Group headers are positioned inside DelegateCellRect as it walks the list.
 * All sizes come from a 1024-wide design scaled to the content width.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using pumpkin.display;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.UIControls;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Main.Helpers;

namespace BraleZo.ReversiD.Main.Views
{
	/// <summary>
	/// ミッションビュー
	/// </summary>
	public class MissionView : AppDisplayObjectContainer
	{
		// MissionType の数
		public const int NUM_OF_TABS = 4;

		// コールバック
		private Action<int,int> mSelecteTabCallback;
		private Action<IMission> mSelectedCallback;
		private Action<ImmutableCardModel> mCardSelectedCallback;
		private Action<IMission> mChangeSelectedCallback;
		private Action mCloseCallback;

		// モデル
		private ImmutableMissionTypeListModel mTypeList;


		// コンテンツ表示領域の矩形
		private Rect mContentRect;
		// デザイン仕様のウィンドウサイズ（=1024）に対するリサイズ設定値
		private float mResizedScale;
		// １項目分の矩形
		private Rect mRectPerCell;
		// 完了時間表記なしタイプの矩形
		private Rect mRectPerCell_WithoutFooter;

		// ビュー
		private TableView mTableView_mc;
		private TabView mTab_mc;
		private ModalCloseButton mClose_btn;
		/// <summary>
		/// One header per group, keyed by MissionGroup. Each is shown above the first cell of its
		/// group in the list.
		/// </summary>
		private Dictionary<MissionGroup,MissionViewGroupTitle> mGroupTitles;
		// 初回のみの演出で *_mc から *_Without_Beginner_mc に差し替わった時用のタブリニアル名
		private string mTabLinkageName;

		// 空メッセージ表示ビュー
		private MovieClip mEmpty_mc;


		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="typeList">ミッション管理モデル</param>
		/// <param name="selectTabCallback">タブ変更時のコールバック関数</param>
		/// <param name="closeCallback">モーダル閉じる時のコールバック関数</param>
		/// <param name="selectCallback">項目決定時のコールバック関数</param>
		public MissionView(
			ImmutableMissionTypeListModel typeList,
			Action<int,int> selectTabCallback,
			Action closeCallback,
			Action<IMission> selectCallback,
			Action<ImmutableCardModel> cardSelectCallback,
			Action<IMission> changeSelectCallback)
		{
			mTypeList = typeList;

			mSelecteTabCallback = selectTabCallback;
			mCloseCallback = closeCallback;
			mSelectedCallback = selectCallback;
			mCardSelectedCallback = cardSelectCallback;
			mChangeSelectedCallback = changeSelectCallback;

			mContentRect = LayoutUtils.CalculateContentRect(LayoutUtils.NAV_BAR_H, LayoutUtils.FOOTER_CLOSE_H);

			// For a content width of 768, mResizedScale is 0.75 and both cell rectangles shrink to
			// 75%. Their x and y are filled in later by AddTableView and DelegateCellRect.
			mResizedScale = mContentRect.width / 1024f;
			mRectPerCell = MissionCell.CELL_RECT;
			mRectPerCell.width *= mResizedScale;
			mRectPerCell.height *= mResizedScale;
			mRectPerCell_WithoutFooter = MissionCell.CELL_RECT_WITHOUT_FOOTER;
			mRectPerCell_WithoutFooter.width *= mResizedScale;
			mRectPerCell_WithoutFooter.height *= mResizedScale;

			AddChildren();
			Layout();
		}

		/// <summary>
		/// 現在選択中のインデックス取得
		/// </summary>
		/// <value>現在選択中のインデックス</value>
		public int SelectedIndex
		{
			// Returns 0 while no tab view exists.
			get { return (mTab_mc != null) ? mTab_mc.SelectedIndex : 0; }
		}

		public override void Destroy()
		{
			RemoveTabView();
			RemoveTableView();
			RemoveCloseButton();
			RemoveGroupTitles();
			RemoveEmpty(true);
			base.Destroy();
		}

		/// <summary>
		/// タブ状態更新
		/// </summary>
		/// <param name="selectedIndex">対象タブ番号(0-3)</param>
		public void Select(int selectedIndex)
		{
			// Update defaults to scrolling to the top, so selecting a tab resets the scroll.
			// Reload keeps the current scroll position unless asked otherwise.
			Update(selectedIndex);
		}

		/// <summary>
		/// ビューの再読み込み
		/// </summary>
		/// <param name="scrollToTop">true:リスト先頭へ移動</param>
		public void Reload(bool scrollToTop = false)
		{
			Update(SelectedIndex, scrollToTop);
		}


		/// <summary>
		/// A result of zero makes Update show the empty message.
		/// </summary>
		private int DelegateNumOfCells()
		{
			return GetActiveMissionType().AvailableDisplayMissions.Count;
		}

		/// <summary>
		/// Finds a cell's y by walking the displayed missions up to index. Each mission before it
		/// adds the full cell height when ToTime &gt; 0, otherwise the footer-less height. Each
		/// group header placed along the way adds its own height plus 20 * scale. Example with no
		/// groups: mission 0 is 300 high (ToTime &gt; 0) and mission 1 is 240 high, so index 2 gets
		/// y = 540.
		/// </summary>
		private Rect DelegateCellRect(int index)
		{
			if (index < 0)
			{
				// 全体のパディングを求める際(TablieView.Layout() 内のcalculateTotalWidthやcalculateTotalHeight)に使われる
				mRectPerCell.y = 0;
				return mRectPerCell;
			}
			int numOfCells = 0;
			float dy = 0;
			var missionType = GetActiveMissionType();
			bool enableGroup = missionType.HasGroup();
			// Grouping is skipped when the tab's own group is COMPLETE.
			bool isComplete = missionType.Group == MissionGroup.COMPLETE;
			var displayMissions = missionType.AvailableDisplayMissions;
			MissionViewGroupTitle curGroup = null;
			foreach (var mission in displayMissions)
			{
				// グループ判定
				if (enableGroup && !isComplete)
				{
					// mission.Group must be one of the keys built in AddGroupTitles. CellIndex -1
					// means the header is unclaimed since the last reset. A header already claimed
					// by a different cell is not placed again, but repeated calls for the same
					// cell reposition it.
					curGroup = mGroupTitles[mission.Group];
					if (curGroup.CellIndex != -1 && curGroup.CellIndex != numOfCells)
					{
						curGroup = null;
					}
					if (curGroup != null)
					{
						curGroup.CellIndex = numOfCells;
						// Activate(true) hides the header's text when the mission's group matches
						// the tab's group.
						curGroup.Activate(missionType.Group == mission.Group);
						curGroup.x = (mTableView_mc.MaskRect.width - curGroup.width) * 0.5f;
						curGroup.y = dy;
						dy += curGroup.height + 20 * mResizedScale;
					}
				}

				// The group check runs before this test, so the header above the target cell is
				// placed before the loop stops at the target index.
				if (index > numOfCells)
				{
					dy += (mission.ToTime > 0 ? mRectPerCell.height : mRectPerCell_WithoutFooter.height);
				}
				else
				{
					break;
				}

				curGroup = null;
				numOfCells++;
			}

			// 全体のパディングを求める際(TablieView.Layout() 内のcalculateTotalWidthやcalculateTotalHeight)に使われる
			mRectPerCell.y = dy;
			// Both rectangles get the same y, so whichever one is returned carries the computed
			// offset.
			mRectPerCell_WithoutFooter.y = dy;

			var targetMission = GetMissionAt(index);
			return (targetMission.ToTime > 0) ? mRectPerCell : mRectPerCell_WithoutFooter;
		}

		private DisplayObject DelegateCreateCell(int index, object reuseCell)
		{
			// Reused cells are cast back to MissionCell; new cells come pre-scaled from
			// CreateMissionCell.
			var cell = (reuseCell == null) ? CreateMissionCell() : reuseCell as MissionCell;
			cell.Index = index;

			// 更新
			var missionType = GetActiveMissionType();
			var mission = GetMissionAt(index);

			// The active and changeable states are computed per mission and passed along with the
			// model's current time.
			bool changeable = GetActiveMissionType().ChangeableAt(mission.Id);
			bool isActive = mission.IsActive(missionType.Group);

			cell.Update(mTypeList.CurrentTime, isActive, changeable, mission);

			return cell;
		}

		/// <summary>
		/// ミッションセル作成
		/// </summary>
		/// <returns>The mission cell.</returns>
		private MissionCell CreateMissionCell()
		{
			// Each delegate looks up the mission by sender.Index at tap time, so a reused cell
			// always reports the mission it currently shows.
			var cell = new MissionCell(
				delegate (ITableCell sender) {
					mSelectedCallback(GetMissionAt(sender.Index));
				},
				delegate (ITableCell sender) {
					mCardSelectedCallback(GetMissionAt(sender.Index).Reward.Card);
				},
				delegate (ITableCell sender) {
					mChangeSelectedCallback(GetMissionAt(sender.Index));
				}
			);
			Scale(cell, mResizedScale);
			return cell;
		}

		/// <summary>
		/// 有効なミッションタイプ取得
		/// </summary>
		/// <returns>The active mission type.</returns>
		private ImmutableMissionTypeModel GetActiveMissionType()
		{
			// Requires mTab_mc to exist. The tab index is mapped to a MissionType through
			// MissionHelper.
			MissionType type = MissionHelper.GetMissionTypeByIndex(mTab_mc.SelectedIndex);
			return mTypeList.GetMissionType(type);
		}

		/// <summary>
		/// タブの指定インデックスに応じたミッション取得
		/// </summary>
		/// <returns>The mission at.</returns>
		/// <param name="index">Index.</param>
		private IMission GetMissionAt(int index)
		{
			return GetActiveMissionType().AvailableDisplayMissions[index];
		}

		// 座標調整
		protected override void Layout()
		{
			LayoutTab();
			base.Layout();
		}

		/// <summary>
		/// 子の追加
		/// </summary>
		private void AddChildren()
		{
			// The table view is not built here. Update creates it later, because its top edge
			// comes from the tab's laid-out position.
			AddAsset(null);
			AddTabView();
			AddCloseButton();
			AddGroupTitles();
		}

		/// <summary>
		/// タブビュー追加
		/// </summary>
		private void AddTabView()
		{
			RemoveTabView();
			// The chosen linkage name is stored so Update can tell whether the tab asset still
			// needs swapping.
			mTabLinkageName = (mTypeList != null && mTypeList.IsAllBeginnerMissionsCompleted()) ? "MissionTab_Without_Beginner" : "MissionTab";
			var asset = LinkageSWF.CreateMovieClip(LinkageSWF.MISSION, mTabLinkageName);
			mTab_mc = new TabView(asset, NUM_OF_TABS,
				delegate(TabView sender, int newIndex)
				{
					// Reports SelectedIndex as read during the tap, together with newIndex.
					// Nothing here calls Update, so the list changes only through Select or
					// Reload.
					mSelecteTabCallback(mTab_mc.SelectedIndex, newIndex);
				}
			);
			mAsset_mc.addChild(mTab_mc);
			mTab_mc.UpdateBaseLayerToTop();
		}

		/// <summary>
		/// タブビュー座標調整
		/// </summary>
		private void LayoutTab()
		{
			// For example, at a scale of 0.75 the tab is centered on the stage and sits 13.5 below
			// the content top.
			Scale(mTab_mc, mResizedScale);
			mTab_mc.x = (LayoutUtils.STAGE_W - mTab_mc.width) * 0.5f;
			mTab_mc.y = mContentRect.y + 18 * mTab_mc.scaleX;
		}

		/// <summary>
		/// タブビュー削除
		/// </summary>
		private void RemoveTabView()
		{
			if (mTab_mc != null) {
				mTab_mc.Destroy();
				mAsset_mc.removeChild(mTab_mc);
				mTab_mc = null;
			}
		}

		/// <summary>
		/// テーブルビュー追加
		/// </summary>
		private void AddTableView()
		{
			RemoveTableView();
			// The table starts 25 * scale above the tab's bottom edge. Inserting it at child index
			// 0 keeps that overlap beneath the tab and the close button.
			float startY = mTab_mc.y + mTab_mc.height - 25 * mResizedScale;
			Rect contentRect = LayoutUtils.CalculateContentRect(startY, LayoutUtils.FOOTER_CLOSE_H);
			mTableView_mc = new TableView(contentRect.width, contentRect.height, 30 * mResizedScale, 30 * mResizedScale, 0);
			mTableView_mc.MaskEnabled = true;
			mTableView_mc.x = contentRect.x;
			mTableView_mc.y = contentRect.y;
			mTableView_mc.DelegateNumOfCells = DelegateNumOfCells;
			mTableView_mc.DelegateCellRect = DelegateCellRect;
			mTableView_mc.DelegateCreateCell = DelegateCreateCell;
			mAsset_mc.addChildAt(mTableView_mc, 0);

			// Cells are centered in the table width, and both rectangle variants share the same x.
			mRectPerCell.x = (contentRect.width - mRectPerCell.width) * 0.5f;
			mRectPerCell_WithoutFooter.x = mRectPerCell.x;
		}

		/// <summary>
		/// テーブルビュー削除
		/// </summary>
		private void RemoveTableView()
		{
			if (mTableView_mc != null) {
				mTableView_mc.Destroy();
				mAsset_mc.removeChild(mTableView_mc);
				mTableView_mc = null;
			}
		}

		private void AddGroupTitles()
		{
			mGroupTitles = new Dictionary<MissionGroup, MissionViewGroupTitle>();
			// Headers are created only for MissionGroup values 1 to 3; value 0 gets none.
			for (int i = 1, num = NUM_OF_TABS; i < num; i++)
			{
				var group = (MissionGroup)i;
				var title = new MissionViewGroupTitle(group, mResizedScale);
				Scale(title, mResizedScale);
				mGroupTitles[group] = title;
			}
		}

		private void RemoveGroupTitles()
		{
			if (mGroupTitles == null)
			{
				return;
			}
			foreach (var title in mGroupTitles.Values)
			{
				title.Destroy();
			}
			mGroupTitles = null;
		}

		private void ResetGroupTitles()
		{
			if (mGroupTitles == null)
			{
				return;
			}
			foreach (var title in mGroupTitles.Values)
			{
				title.Reset();
				// Each header is hidden, unclaimed and re-added to the current table, ready for
				// DelegateCellRect to place it.
				mTableView_mc.AddItem(title);
			}
		}

		/// <summary>
		/// 閉じるボタン追加
		/// </summary>
		private void AddCloseButton()
		{
			mClose_btn = new ModalCloseButton(
				delegate() {
					// The close callback may be null, unlike the other callbacks.
					if (mCloseCallback != null) { mCloseCallback(); }
				}
			);
			mAsset_mc.addChild(mClose_btn);
		}

		/// <summary>
		/// 閉じるボタン削除
		/// </summary>
		private void RemoveCloseButton()
		{
			if (mClose_btn != null) {
				mClose_btn.Destroy();
				mAsset_mc.removeChild(mClose_btn);
				mClose_btn = null;
			}
		}

		/// <summary>
		/// ビュー更新
		/// </summary>
		/// <param name="index">対象タブ番号</param>
		/// <param name="scrollToTop">true: リスト先頭へ移動</param>
		private void Update(int index, bool scrollToTop = true)
		{
			// 初めてすべての初心者用ミッションを完了した時、初心者用ミッションを伏せるグループを表示するために :
			// 初心者用ミッションを伏せないタブのリニアルに差し替える。
			if (mTabLinkageName == "MissionTab" && mTypeList.IsAllBeginnerMissionsCompleted())
			{
				// This swap happens at most once. After it, mTabLinkageName no longer equals
				// "MissionTab", and the mTab_mc.Update(index) call below restores the selection on
				// the new tabs.
				AddTabView();
				LayoutTab();
			}

			// 初心者用ミッションをすべて完了している場合、先頭タブを非アクティブ状態にする
			if (mTypeList.IsAllBeginnerMissionsCompleted())
			{
				mTab_mc.DeactiveAt(0);
			}
			mTab_mc.Update(index);

			// The count is read after mTab_mc.Update(index), so it belongs to the newly selected
			// tab.
			int numOfCells = DelegateNumOfCells();
			if (numOfCells == 0)
			{
				AddEmpty();
			}
			else
			{
				RemoveEmpty();
			}

			if (mTableView_mc == null)
			{
				AddTableView();
			}

			// TableViewReload は必ずしもDelegateCellRect() を呼び出さないので、下記の ResetGroupTitles は必ずDelegateCellRect()が実行される前に実行させる
			ResetGroupTitles();

			// データの更新
			mTableView_mc.ReloadVisibleCells();
			var contentSize = mTableView_mc.ContentSize;
			// Content height is the bottom of the last cell. For an empty list, the index is -1,
			// which hits the negative branch, so the height equals one cell with y 0.
			contentSize.y = DelegateCellRect(numOfCells-1).yMax;
			mTableView_mc.ContentSize = contentSize;

			if (scrollToTop)
			{
				mTableView_mc.ScrollY = mTableView_mc.PaddingTop;
			}

			// タブの状態更新
			for (int i = 0; i < NUM_OF_TABS; i++)
			{
				MissionType type = MissionHelper.GetMissionTypeByIndex(i);
				var missionType = mTypeList.GetMissionType(type);
				mTab_mc.UpdateBadgeNumberAt(i, missionType.Badge);
				// The new mark appears only on tabs other than the selected one.
				mTab_mc.UpdateNewAt(i, missionType.IsNew() && mTab_mc.SelectedIndex != i);
			}
		}


		/// <summary>
		/// 空メッセージ追加
		/// </summary>
		private void AddEmpty()
		{
			// The message clip is created and positioned once, centered in the area between the
			// tab bottom and the footer. Later calls only show it.
			if (mEmpty_mc == null)
			{
				mEmpty_mc = LinkageSWF.CreateMovieClip(LinkageSWF.MISSION, "MissionEmpty");
				mEmpty_mc.mouseEnabled = false;
				mAsset_mc.addChild(mEmpty_mc);
				Scale(mEmpty_mc, mResizedScale);
				mEmpty_mc.x = LayoutUtils.STAGE_W * 0.5f;
				var rect = mContentRect;
				rect.y = mTab_mc.y + mTab_mc.height - 25 * mResizedScale;
				rect.height = LayoutUtils.STAGE_H - rect.y - LayoutUtils.FOOTER_CLOSE_H;
				mEmpty_mc.y = rect.center.y;
			}
			mEmpty_mc.visible = true;
		}

		/// <summary>
		/// 空メッセージ削除
		/// </summary>
		private void RemoveEmpty(bool destroy = false)
		{
			if (mEmpty_mc == null)
			{
				return;
			}

			mEmpty_mc.visible = false;

			// Only Destroy passes true; otherwise the clip is just hidden and kept for reuse.
			if (destroy)
			{
				mAsset_mc.removeChild(mEmpty_mc);
				mEmpty_mc = null;
			}
		}
	}

	/// <summary>
	/// A header for one mission group. It stays hidden and unclaimed until DelegateCellRect
	/// activates it.
	/// </summary>
	public class MissionViewGroupTitle : AppDisplayObjectContainer
	{
		public MissionViewGroupTitle(MissionGroup group, float resizedScale)
		{
			Group = group;
			mResizedScale = resizedScale;
			AddChildren();
			Reset();
		}

		public MissionGroup Group { get; private set; }

		public int CellIndex { get; set; }

		public override void Destroy()
		{
			base.Destroy();
		}

		public void Activate(bool isActive)
		{
			// The header itself is always shown; only its txt_mc child is hidden when active.
			visible = true;
			if (txt_mc == null)
			{
				return;
			}
			txt_mc.visible = !isActive;
		}

		public void Reset()
		{
			visible = false;
			// -1 marks the header as not yet claimed by any cell.
			CellIndex = -1;
		}

		protected override void Layout()
		{
			Scale(mAsset_mc, mResizedScale);
		}

		private void AddChildren()
		{
			// Takes the part of the enum name after its first underscore, so a value named A_B
			// loads the clip "Group_B". A name with no underscore would throw here.
			string grourpLiniere = Group.ToString().Split('_')[1];
			MovieClip asset = LinkageSWF.CreateMovieClip(LinkageSWF.MISSION, "Group_" + grourpLiniere);
			AddAsset(asset);
			txt_mc = AsMovieClip(mAsset_mc, "txt_mc");
		}

		private float mResizedScale = 1f;
		private MovieClip txt_mc;
	}
}
