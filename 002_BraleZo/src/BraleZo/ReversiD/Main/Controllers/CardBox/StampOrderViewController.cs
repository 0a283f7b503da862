/*
 * Lets the player rearrange the stamps in a stamp set by tapping two slots to swap them, and keeps
 * the new layout only when OK is pressed. Appear builds a scaled StampSetView with an OK/Cancel
 * button strip under it and restores the last-used tab. Disappear writes the tab back to the
 * shared static StampTopViewController.LAST_TAB_INDEX, tears the views down and closes any open
 * detail modal. Pending moves live in the inherited mOrderedIndexes map, keyed by stamp with a
 * slot index as value. Every redraw passes that map to the view, so the unsaved layout is what the
 * player sees.
 */
using System.Collections.Generic;
using System.Linq;
using pumpkin.display;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Caches;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.UIControls;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;
using UnityEngine;
using MovieClip = pumpkin.display.MovieClip;
using DisplayObjectContainer = pumpkin.display.DisplayObjectContainer;

namespace BraleZo.ReversiD.Main.Controllers.CardBox
{
	public class StampOrderViewController : AbstractStampChangeViewController
	{
		// Field
		private int[] mSelectedIndex;
		/// <summary>
		/// Stamp from the first tap of a pair. It is null before any tap, and also when the first
		/// tap hit a slot with no stamp, so the pending-tap test uses mSelectedIndex instead of
		/// this field.
		/// </summary>
		private StampModel mSelectedStamp;
		private StampSetView mStampSetView_mc;
		private MovieClip mButtons_mc;
		private UIShiftDownButton mCancel_btn;
		private UIShiftDownButton mChangeOK_btn;
		private Rect mContentRect;
		private float mResizedScale;
		private float mViewStartY;
		
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public StampOrderViewController(DisplayObjectContainer container, StampSetModel stampset, float viewStartY) : base(container, stampset)
		{
			Content = Content.STAMP_ORDER;
			Title = "並び替え";
			mContentRect = LayoutUtils.RECT_EXCLUDE_TAB_NAV_BAR;
			// Scale that fits 1024-unit-wide artwork to the content area. For example, a content
			// width of 768 gives 0.75.
			mResizedScale = mContentRect.width / 1024f;
			mViewStartY = viewStartY;
		}
		
		/// <summary>
		/// 表示
		/// </summary>
		public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
		{
			base.Appear(animated, destinationContent, navigationOptions);
			NavigationController.NavigationBar.HiddenDetail = true;
			AddViews();
			// Restores the tab that was last open on this screen or on the stamp top screen, then
			// draws the current layout.
			mStampSetView_mc.TabIndex = StampTopViewController.LAST_TAB_INDEX;
			OnStampSetUpdated();
		}

		/// <summary>
		/// 非表示
		/// </summary>
		public override void Disappear(bool animated)
		{
			// Must run before RemoveViews, which sets mStampSetView_mc to null.
			StampTopViewController.LAST_TAB_INDEX = mStampSetView_mc.TabIndex;
			StopAppearTask();
			RemoveViews();
			StampDetailViewController.Dissmiss();
			base.Disappear(animated);
		}

		/// <summary>
		/// ビュー表示
		/// </summary>
		private void AddViews()
		{
			AddStampSetView();
			AddButtons();
		}

		/// <summary>
		/// スタンプセットビュー追加
		/// </summary>
		private void AddStampSetView()
		{
			// The second callback opens the detail modal for a stamp. Create replaces any modal
			// that is already open.
			mStampSetView_mc = new StampSetView(OnStampSelected, (setIndex, stamp) => {
				StampDetailViewController.Create(stamp as StampModel);
			});
			mStampSetView_mc.EnableEmptyButton = true;
			mStampSetView_mc.scaleY = mStampSetView_mc.scaleX = mResizedScale;
			mView_mc.addChild(mStampSetView_mc);

			// Centres the scaled view horizontally. The width is read after the scale is set, so
			// with a content rect at x 0 and width 768 and a view 720 wide, x becomes 24.
			mStampSetView_mc.x = mContentRect.x + (mContentRect.width - mStampSetView_mc.width) * 0.5f;
			mStampSetView_mc.y = mViewStartY;
		}

		/// <summary>
		/// スタンプ選択
		/// </summary>
		private void OnStampSelected(int[] currentIndex, IStamp stamp)
		{
			// The as cast gives null when the slot has no StampModel, so both branches below
			// accept a null stamp.
			StampModel newSelectedStamp = stamp as StampModel;

			// First tap of a pair only records the slot and marks it as checked. Nothing moves
			// yet.
			if (mSelectedIndex == null) {
				mSelectedIndex = currentIndex;
				mSelectedStamp = newSelectedStamp;
				mStampSetView_mc.UpdateChecked(new List<int[]> { mSelectedIndex });
			} else {

				//選択済みのスタンプを今回選択した場所に移動する
				if (mSelectedStamp != null) {
					// Second tap swaps the two stamps. For example, with A first at [0,2] and then
					// B at [1,4], A is mapped to [1,4] and B to [0,2]. If the first tap was an
					// empty slot, only B moves there. Tapping the same slot twice maps the stamp
					// back to its own index.
					mOrderedIndexes[mSelectedStamp] = currentIndex;
				}
				//選択したスタンプのあった場所に移動、そのスタンプが元々あった場所を保存しておく
				if (newSelectedStamp != null) {
					mOrderedIndexes[newSelectedStamp] = mSelectedIndex;
				}

				// Redraws with the updated map before the selection is cleared, so the check mark
				// disappears along with the move.
				OnStampSetUpdated();

				mSelectedIndex = null;
				mSelectedStamp = null;
			}
		}

		/// <summary>
		/// スタンプセット更新
		/// </summary>
		private void OnStampSetUpdated()
		{
			// The view is null before AddViews and after RemoveViews, so a redraw at those times
			// does nothing.
			if (mStampSetView_mc == null) {
				return;
			}
			// Hands the view the full stamp list, the two SetCount values and the pending
			// overrides, converted to IStamp keys.
			mStampSetView_mc.Update(
				mStampSet.StampList.ConvertAll(stamp => stamp as IStamp),
				mStampSet.SetCount[0],
				mStampSet.SetCount[1],
				mOrderedIndexes.ToDictionary(item => item.Key as IStamp, item => item.Value)
			);
		}

		/// <summary>
		/// ボタンビュー表示
		/// </summary>
		private void AddButtons()
		{
			mButtons_mc = LinkageSWF.CreateMovieClip(LinkageSWF.STAMP_BOX, "StampSwapButtons");

			//OK
			MovieClip ok_mc = mButtons_mc.getChildByName<MovieClip>("ok_btn");
			mChangeOK_btn = new UIShiftDownButton(ok_mc, (btn) => {
				// OK persists the pending mOrderedIndexes through SaveOrderedStampIndexes.
				SaveOrderedStampIndexes();
			});

			//Cancel
			MovieClip cancel_mc = mButtons_mc.getChildByName<MovieClip>("cancel_btn");
			mCancel_btn = new UIShiftDownButton(cancel_mc, (btn) => {
				// Cancel leaves the screen without saving, so pending moves are dropped.
				NavigationController.PopViewController();
			});

			mButtons_mc.scaleY = mButtons_mc.scaleX = mResizedScale;
			mView_mc.addChild(mButtons_mc);

			// Lines the strip up with the left edge of the stamp set view and places it directly
			// below it, which is why AddViews adds the set view first.
			mButtons_mc.x = mStampSetView_mc.x;
			mButtons_mc.y = mStampSetView_mc.y + mStampSetView_mc.height;
		}

		/// <summary>
		/// ビュー非表示
		/// </summary>
		private void RemoveViews()
		{
			if (mStampSetView_mc != null) {
				// Each control is destroyed before it is detached and its field cleared, so a
				// second call skips it.
				mStampSetView_mc.Destroy();
				mView_mc.removeChild(mStampSetView_mc);
				mStampSetView_mc = null;
			}

			if (mCancel_btn != null) {
				mCancel_btn.Destroy();
				mCancel_btn = null;
			}

			if (mChangeOK_btn != null) {
				mChangeOK_btn.Destroy();
				mChangeOK_btn = null;
			}

			if (mButtons_mc != null) {
				mView_mc.removeChild(mButtons_mc);
				mButtons_mc = null;
			}
		}
	}
}
