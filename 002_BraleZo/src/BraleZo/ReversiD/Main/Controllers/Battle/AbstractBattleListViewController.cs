/*
 * Provides the shared logic for battle area list screens; subclasses supply the header, the active
 * area list, detail navigation and the PvP flag. On appear it adds the schedule button and a swipe
 * delegate. `CompleteAppearTask` unlocks the scene, connects PvP, reloads the area list and picks
 * background music. `AddViews` builds the list from that stored area list, so the list must be
 * loaded before the views are built. While the list is shown, a timer animates the next message in
 * each visible cell every 3 seconds. `Disappear` saves the scroll offset and tears everything
 * down; the next list built restores that offset.
 */
using System;
using System.Collections.Generic;
using pumpkin.display;
using BraleZo.ReversiD.Alerts;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main.Helpers;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Main.Views;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;

namespace BraleZo.ReversiD.Main.Controllers.Battle
{
	public abstract class AbstractBattleListViewController : AppViewController
	{
		protected MutableTopInfoModel mTopInfoModel;
		/// <summary>
		/// Height offset passed to the list view's table rect along with the top margin.
		/// </summary>
		protected float mCellHeightOffset;
		private SwipeNavigationDelegate mSwipeNavigationDelegate;
		/// <summary>
		/// Kept across appears: it is stopped on `Disappear` and restarted when a list is built.
		/// </summary>
		private TimmingSync mRotationCellMessageTask;
		private AppDisplayObjectContainer mListHeader_mc;
		/// <summary>
		/// Cell indexes point into this list, and it is replaced on every `UpdateEventList`.
		/// </summary>
		private List<BattleAreaModel> mActiveBattleList;
		private ListView<BraleZo.ReversiD.Main.Views.BattleAreaCell> mListView_mc;
		protected bool mScheduleButtonEnabled = true;
		protected BattleAreaType mDisplayBattleAreaType = BattleAreaType.EVENT;
		/// <summary>
		/// Holds float.MaxValue until the first `Disappear` stores the real offset; it is applied
		/// to each new list view.
		/// </summary>
		private float mScrollHistroyY = float.MaxValue;

		public AbstractBattleListViewController (DisplayObjectContainer container) : base (container)
		{
		}

		public override void Appear (bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
		{
			base.Appear (animated, destinationContent, navigationOptions);
			SetNavigationRightItem ();
			SetSwipeNavigationDelegate ();
		}

		/// <summary>
		/// The scroll offset is read before `RemoveListView` destroys the list it comes from.
		/// </summary>
		public override void Disappear (bool animated)
		{
			DestroySwipeNavigationDelegate ();
			StopRotationCellMessage ();
			UnsetNavigationRightItem ();
			if (mListView_mc != null) {
				mScrollHistroyY = mListView_mc.ScrollY;
			}
			RemoveListView ();
			base.Disappear (animated);
		}

		public override void Destroy ()
		{
			base.Destroy ();
		}

		public override bool ProfileHeaderHidden ()
		{
			return false;
		}

		/// <summary>
		/// Does nothing before a list exists; when locking, scrolling is stopped first.
		/// </summary>
		public virtual void LockViews (bool locked)
		{
			if (mListView_mc == null) {
				return;
			}
			if (locked) {
				mListView_mc.StopScroll ();
			}
			mListView_mc.Lock (locked);
		}

		public virtual bool GetSwipeEnabled ()
		{
			return true;
		}

		protected abstract AppDisplayObjectContainer CreateListHeaderView ();
		protected abstract List<BattleAreaModel> GetActiveBattleAreaList ();
		protected abstract void NavigateBattleDetail (BattleAreaModel area, INavigationOptions navigationOptons = null);
		protected abstract bool IsPvP { get; }

		protected virtual float GetContentTopMargin ()
		{
			return (20f);
		}

		protected virtual UnityEngine.Rect GetListViewContentRect ()
		{
			return (LayoutUtils.RECT_EXCLUDE_PROFILE_HEADER_NAV_BAR);
		}

		protected virtual void CompleteAppearTask ()
		{
			MainScene.Instance.Unlock ();
			ConnectPvP ();
			UpdateEventList ();
		}

		protected virtual void UpdateTimmingSync ()
		{
			RotateCellMessages ();
		}

		protected virtual void AddViews ()
		{
			AddListView ();
            if (mSwipeNavigationDelegate != null) {
                mSwipeNavigationDelegate.AppearBySwipe (CurrentNavigationOptions.SwipedGestureType);
            }
		}

		protected virtual BattleAreaCell CreateCell ()
		{
			return new BattleAreaEventCell (new Action<ITableCell> (SelectCell));
		}

		/// <summary>
		/// `cell.Index` indexes `mActiveBattleList`, so the cell count set in `AddListView` must
		/// match that list.
		/// </summary>
		protected virtual void UpdateCell (BattleAreaCell cell)
		{
			BattleAreaModel model = mActiveBattleList [cell.Index];
			cell.Update (model);
			cell.LiliaIconEnabled = false;
		}

		protected void SelectCell (ITableCell cell)
		{
			NavigateBattleDetailIfPossible (mActiveBattleList [cell.Index].Id);
		}

		/// <summary>
		/// An area matches either by id or, for colosseum areas, by short id. `ForEach` does not
		/// stop early, so the last match wins. If no area matches or the area is not in session,
		/// the user is alerted (for a quest area, the error is logged instead), then the list is
		/// reloaded and rebuilt.
		/// </summary>
		protected void NavigateBattleDetailIfPossible (string battleId, INavigationOptions navigationOptons = null)
		{
			BattleAreaModel battleArea = null;
			mActiveBattleList.ForEach ((e) => {
				if (e.Id == battleId) {
					battleArea = e;
				} else {
					switch (e.EventAreaType) {
					case BattleEventAreaType.COLOSSEUM:
						if (e.ColosseumShortId == battleId) {
							battleArea = e;
						}
						break;
					}
				}
			});
			if (BattleAreaHelper.IsInSessionNow (battleArea)) {
				NavigateBattleDetail (battleArea, navigationOptons);
			} else {
				string areaName = battleArea != null ? battleArea.Name : null;
				if (Content == Content.QUEST_AREA) {
					UnityEngine.Debug.LogError ("Invalid quest area id: " + battleId);
				} else {
					AlertsFactory.CreateDeactiveEvent (CameraHelper.AlertLayer, areaName);
				}
				UpdateEventList ();
				// `AddListView` removes any existing list first, so this rebuild does not stack
				// lists.
				AddViews ();
			}
		}

		protected void PushSelectBattleStageListViewController (BattleAreaModel battleArea, INavigationOptions navigationOptions = null)
		{
			SelectBattleStageViewController viewController = new SelectBattleStageViewController (mContainer_mc, battleArea);
			NavigationController.PushViewController (viewController, Content.UNKNOWN, navigationOptions);
		}

		/// <summary>
		/// The button needs both the subclass flag and a schedule URL in the static data.
		/// </summary>
		private bool ScheduleButtonEnabled {
			get {
				return (mScheduleButtonEnabled && BraleZo.ReversiD.Models.StaticData.Instance.ExistsScheduleURL);
			}
		}

		private void SetNavigationRightItem ()
		{
			if (ScheduleButtonEnabled) {
				NavigationBarRightItemEventSchedule item = new NavigationBarRightItemEventSchedule ((Action)(() => {
					PresentEventSchedule ();
				}));
				NavigationController.NavigationBar.SetRightItem (item, 12f);
			}
		}

		private void UnsetNavigationRightItem ()
		{
			// Uses the same condition as `SetNavigationRightItem`, so it only clears an item this
			// class set.
			if (ScheduleButtonEnabled) {
				NavigationController.NavigationBar.SetRightItem (null, 12f);
			}
		}

		private void AddListView ()
		{
			RemoveListView ();
			mListHeader_mc = CreateListHeaderView ();
			mListView_mc = new ListView<BattleAreaCell> (null, CreateCell, UpdateCell);
			mListView_mc.UpdateTableRect (GetListViewContentRect (), mCellHeightOffset, GetContentTopMargin ());
			mListView_mc.AddScrollViewChild (mListHeader_mc, 0f, 0f);
			// The cell count comes from the area list, so `UpdateEventList` must have run before
			// this.
			mListView_mc.UpdateCellCount (mActiveBattleList.Count);
			mListView_mc.ScrollBarHidden = true;
			mListView_mc.ScrollY = mScrollHistroyY;
			mView_mc.addChild (mListView_mc);
			StartTimmingSync ();
		}

		private void RemoveListView ()
		{
			if (mListView_mc != null) {
				mListView_mc.Destroy ();
				mView_mc.removeChild (mListView_mc);
				mListView_mc = null;
			}
			if (mListHeader_mc != null) {
				mListHeader_mc.Destroy ();
				mListHeader_mc = null;
			}
		}

		/// <summary>
		/// A null result becomes an empty list, so cell lookups and `Count` work. For PvP, the
		/// helper chooses the track, and the cup flag records whether it is "mus017". Otherwise,
		/// that flag picks "mus017" over "mus014".
		/// </summary>
		private void UpdateEventList ()
		{
			mActiveBattleList = GetActiveBattleAreaList ();
            if (mActiveBattleList == null) {
                mActiveBattleList = new List<BattleAreaModel>();
            }
			if (IsPvP) {
				string bgm = BattleAreaHelper.GetEventBGM (mActiveBattleList);
				if (mTopInfoModel != null) {
					mTopInfoModel.ChangeCupBgm (bgm == "mus017");
				}
				AudioUtils.PlayBGM (bgm);
			} else {
				if (mTopInfoModel != null && mTopInfoModel.CupBgm) {
					AudioUtils.PlayBGM ("mus017");
				} else {
					AudioUtils.PlayBGM ("mus014");
				}
			}
		}

		private void RotateCellMessages ()
		{
			if (mListView_mc == null) {
				return;
			}
			mListView_mc.VisibleCells.ForEach ((cell) => {
				cell.AnimateNextMessageIfExists ();
			});
		}

		/// <summary>
		/// Runs `UpdateTimmingSync` every 3 seconds; the same instance is reused on later appears.
		/// </summary>
		private void StartTimmingSync ()
		{
			if (mRotationCellMessageTask == null) {
				mRotationCellMessageTask = new TimmingSync ();
			}
			mRotationCellMessageTask.Start (3f, UpdateTimmingSync);
		}

		private void StopRotationCellMessage ()
		{
			if (mRotationCellMessageTask != null) {
				mRotationCellMessageTask.Stop ();
			}
		}

		/// <summary>
		/// Marks the schedule as read, then opens the schedule URL with an "ispvp" parameter of
		/// "true" or "false".
		/// </summary>
		private void PresentEventSchedule ()
		{
			UserManager.Instance.ReadEventSchedule ();
			string url = UrlUtils.BuildUrl (BraleZo.ReversiD.Models.StaticData.Instance.EventScheduleURL, "ispvp", IsPvP ? "true" : "false");
			PresentModalWebViewController (CameraHelper.ModalLayer, Content.WEBVIEW, url);
		}

		/// <summary>
		/// Created at most once, and only when the concrete controller implements
		/// `ISwipableViewController`.
		/// </summary>
		private void SetSwipeNavigationDelegate ()
		{
			if (mSwipeNavigationDelegate != null) {
				return;
			}
			ISwipableViewController swipableViewController = this as ISwipableViewController;
			if (swipableViewController != null) {
				mSwipeNavigationDelegate = new SwipeNavigationDelegate (NavigationController, swipableViewController);
			}
		}

		private void DestroySwipeNavigationDelegate ()
		{
			if (mSwipeNavigationDelegate != null) {
				mSwipeNavigationDelegate.Destroy ();
				mSwipeNavigationDelegate = null;
			}
		}
	}
}
