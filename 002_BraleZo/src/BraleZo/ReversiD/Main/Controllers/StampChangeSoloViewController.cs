/*
 * Swaps the stamp in one slot of a stamp set for another owned stamp, or empties the slot. The
 * inherited stamp box lists only owned stamps, with a check mark on the current choice. A panel at
 * the bottom shows the slot's current stamp beside the selected one. Choosing a stamp that already
 * sits in a different slot first asks for confirmation; the wording depends on whether that slot
 * is on the same tab page. OK turns the final choice into entries in mOrderedIndexes and saves
 * them.
 */
using System;
using System.Linq;
using pumpkin.display;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Caches;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Alerts;
using BraleZo.ReversiD.Main.Helpers;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Main.Views;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.UIControls;
using MovieClip = pumpkin.display.MovieClip;
using DisplayObjectContainer = pumpkin.display.DisplayObjectContainer;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;

namespace BraleZo.ReversiD.Main.Controllers
{
	public class StampChangeSoloViewController : StampBoxViewController
	{
		// Field
		private int[] mCurrentIndex;
		/// <summary>
		/// Stamp occupying the target slot when the screen opened. It is null when the slot is
		/// empty.
		/// </summary>
		private StampModel mCurrentStamp;
		/// <summary>
		/// Current choice. It starts equal to mCurrentStamp and is null when the choice has been
		/// cleared.
		/// </summary>
		private StampModel mSelectedStamp;
		private MovieClip mChangeView_mc;
		private UIShiftDownButton mOK_btn;
		private StampThumbnail mCurrentStampThumbnail;
		private StampThumbnail mSelectedStampThumbnail;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public StampChangeSoloViewController(int[] currentIndex, StampModel currentStamp, DisplayObjectContainer container, StampSetModel stampSet) : base(container, stampSet)
		{
			mCurrentIndex = currentIndex;
			// Starting with the selection equal to the current stamp means pressing OK straight
			// away changes nothing.
			mCurrentStamp = mSelectedStamp = currentStamp;

			Content = Content.STAMP_CHANGE_SOLO;
			Title = "スタンプを変更";
		}

		/// <summary>
		/// スタンプリスト更新
		/// </summary>
		protected override void UpdateStampList()
		{
			base.UpdateStampList();
			// Keeps only stamps with IsGet set. Thumb indexes used later refer to this filtered
			// list.
			mStampList = mStampList.Where(stamp => stamp.IsGet).ToList();
		}

		/// <summary>
		/// ビュー表示
		/// </summary>
		protected override void AddViews()
		{
			// The change view is added before the base views, so GetMarginBottom, which falls back
			// to the base margin while mChangeView_mc is null, already returns its height when the
			// base views are laid out.
			AddChangeView();
			base.AddViews();
		}

		/// <summary>
		/// ビュー非表示
		/// </summary>
		protected override void RemoveViews()
		{
			base.RemoveViews();
			RemoveChangeView();
		}

		/// <summary>
		/// MarginBottom取得
		/// </summary>
		protected override float GetMarginBottom()
		{
			if (mChangeView_mc == null) {
				return base.GetMarginBottom();
			}
			// Reserves the bottom panel's height, less 10, so the stamp list is not hidden behind
			// it.
			return mChangeView_mc.height - 10;
		}

		/// <summary>
		/// スタンプ選択
		/// </summary>
		protected override void OnSelectStamp(StampBoxThumbnail thumb)
		{
			StampModel stamp = mStampList[thumb.Index];

			//選択済みのスタンプを再び選択した場合は取り消せるようにしてみる
			if (stamp == mSelectedStamp) {
				UpdateSelectedStamp(null);
				return;
			}

			//所持スタンプで、削除スタンプでない場合
			bool isAlert = (stamp != null && stamp.SetIndex != null && stamp != mCurrentStamp);

			//交換以外はアラートを表示する
			if (isAlert) {
				AlertSelectedStamp(stamp);
			} else {
				UpdateSelectedStamp(stamp);
			}
		}

		/// <summary>
		/// スタンプサムネイル更新
		/// </summary>
		protected override void UpdateStampThumbnail(StampBoxThumbnail thumb)
		{
			base.UpdateStampThumbnail(thumb);
			StampModel stamp = mStampList[thumb.Index];
			// Re-marks the check on whichever thumbnail matches the selection. UpdateSelectedStamp
			// triggers this through UpdateStampBoxView.
			thumb.UpdateStampChecked(stamp == mSelectedStamp);
		}

		/// <summary>
		/// 交換ビュー追加
		/// </summary>
		private void AddChangeView()
		{
			mChangeView_mc = LinkageSWF.CreateMovieClip(LinkageSWF.STAMP_BOX, "StampChangeSoloView");
			mView_mc.addChild(mChangeView_mc);

			mChangeView_mc.scaleY = mChangeView_mc.scaleX = LayoutUtils.SCALE_X_EXCLUDE_TAB_NAV_BAR;
			// Pins the scaled panel to the bottom of the stage, just above the tab bar.
			mChangeView_mc.y = LayoutUtils.STAGE_H - LayoutUtils.TAB_BAR_H - mChangeView_mc.height;

			var ok_mc = mChangeView_mc.getChildByName("ok_btn") as MovieClip;
			mOK_btn = new UIShiftDownButton(ok_mc, (btn) => {
				ChangeSolo();
			});

			// An empty slot has no current stamp, so no left-hand thumbnail is created for it.
			if (mCurrentStamp != null) {
				mCurrentStampThumbnail = AddStampThumbnail(mChangeView_mc, "stamp_0_layout");
				mCurrentStampThumbnail.UpdateStamp(mCurrentStamp);
			}

			// The selected-stamp thumbnail is always created. UpdateSelectedThumbnail only toggles
			// its visibility.
			mSelectedStampThumbnail = AddStampThumbnail(mChangeView_mc, "stamp_1_layout");
			UpdateSelectedThumbnail();
		}

		/// <summary>
		/// 交換ビュー削除
		/// </summary>
		private void RemoveChangeView()
		{
			if (mOK_btn != null) {
				mOK_btn.Destroy();
				mOK_btn = null;
			}

			if (mChangeView_mc != null) {
				mView_mc.removeChild(mChangeView_mc);
				mChangeView_mc = null;
			}
		}

		/// <summary>
		/// スタンプサムネイル追加
		/// </summary>
		private static StampThumbnail AddStampThumbnail(MovieClip container, string layoutName)
		{
			var thumb = new StampThumbnail(null);
			container.addChild(thumb);

			// Copies the position and scale of a placeholder child in the panel art. scaleX is
			// used for both axes.
			DisplayObject layout = container.getChildByName(layoutName);
			thumb.x = layout.x;
			thumb.y = layout.y;
			thumb.scaleX = thumb.scaleY = layout.scaleX;
			thumb.ShowTabNum = true;

			return thumb;
		}

		/// <summary>
		/// スタンプサムネイル更新
		/// </summary>
		private void UpdateSelectedThumbnail()
		{
			mSelectedStampThumbnail.visible = (mSelectedStamp != null);
			if (mSelectedStampThumbnail.visible) {
				mSelectedStampThumbnail.UpdateStamp(mSelectedStamp);
			}
		}

		/// <summary>
		/// 選択スタンプ更新
		/// </summary>
		private void UpdateSelectedStamp(StampModel newStamp)
		{
			mSelectedStamp = newStamp;
			UpdateStampBoxView();
			UpdateSelectedThumbnail();
		}

		/// <summary>
		/// 選択スタンプ警告
		/// </summary>
		private void AlertSelectedStamp(StampModel newSelectedStamp)
		{
			// Tab numbers are the first index element plus one, so they start at 1. For example, a
			// stamp at [2,5] with a target slot at [0,1] gives tabs 3 and 1, which shows the
			// other-page alert.
			int toTabIndex      = newSelectedStamp.SetIndex[0] + 1;
			int fromTabIndex    = mCurrentIndex[0] + 1;
			bool isSwapSamePage = (toTabIndex == fromTabIndex);

			if (isSwapSamePage) {
				AlertsFactory.CreateChangeStampSamePage(CameraHelper.AlertLayer, (sender, index) => {
					// The selection changes only when the player confirms. A negative answer
					// leaves it as it was.
					if (sender.IsSelectPositive) {
						UpdateSelectedStamp(newSelectedStamp);
					}
				});
			} else {
				AlertsFactory.CreateChangeStampOtherPage(CameraHelper.AlertLayer, toTabIndex, fromTabIndex, (sender, index) => {
					if (sender.IsSelectPositive) {
						UpdateSelectedStamp(newSelectedStamp);
					}
				});
			}
		}

		/// <summary>
		/// 交換
		/// </summary>
		private void ChangeSolo()
		{
			// The map is rebuilt from scratch, so only this one change is saved. If the selection
			// is unchanged, an empty map is saved.
			mOrderedIndexes.Clear();

			if (mCurrentStamp != mSelectedStamp) {
				if (mCurrentStamp != null) {
					// A null index takes the current stamp out of the slot.
					mOrderedIndexes[mCurrentStamp] = null;
				}
				if (mSelectedStamp != null) {
					// The chosen stamp takes the slot's index. If it was in another slot before,
					// that slot is left without it.
					mOrderedIndexes[mSelectedStamp] = mCurrentIndex;
				}
			}

			SaveOrderedStampIndexes();
		}
	}
}
