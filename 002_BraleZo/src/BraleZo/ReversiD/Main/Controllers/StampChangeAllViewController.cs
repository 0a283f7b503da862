/*
 * Lets the user refill every slot of one page of a stamp set at once, choosing only from owned
 * stamps. Slots start with the stamps already placed on that page. Touching a grid stamp clears
 * its slot or fills the first empty slot. A stamp from another page needs confirmation first. A
 * bottom panel mirrors the slots and offers OK and clear buttons. OK compares the starting slots
 * with the selection and builds the position map that the base class saves.
 */
using System;
using System.Linq;
using BraleZo.ReversiD.Alerts;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.UIControls;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;
using pumpkin.display;
using BraleZo.ReversiD.Main.Views;
using BraleZo.ReversiD.Main.Helpers;

namespace BraleZo.ReversiD.Main.Controllers
{
	public class StampChangeAllViewController : StampBoxViewController
	{
		/// <summary>
		/// Zero-based page being edited; alerts show it plus one.
		/// </summary>
		private int mCurrentIndex0;
		/// <summary>
		/// Page contents before editing, indexed by slot; ChangeAll compares the selection against
		/// them.
		/// </summary>
		private StampModel[] mCurrentStamps;
		/// <summary>
		/// Working selection per slot, with null for an empty slot. Its length is the slot count
		/// SetCount[1].
		/// </summary>
		private StampModel[] mSelectedStamps;
		private int mSelectedStampCount;

		private MovieClip mChangeView_mc;
		private UIShiftDownButton mOK_btn, mClear_btn;

		private StampThumbnail[] mSelectedStampThumbnails;

		public StampChangeAllViewController(int currentIndex0, DisplayObjectContainer container, StampSetModel stampSet) : base(container, stampSet)
		{
			mCurrentIndex0 = currentIndex0;

			mSelectedStampCount = 0;
			mCurrentStamps = new StampModel[mStampSet.SetCount[1]];

			mSelectedStamps = new StampModel[mStampSet.SetCount[1]];
			// mStampList holds only owned stamps here, because the base constructor already called
			// the overriding UpdateStampList. Stamps whose SetIndex names this page fill both
			// arrays at slot SetIndex[1].
			for(int i = 0, l = mStampList.Count; i < l; i++)
			{
				StampModel stamp = mStampList[i];
				if(stamp.SetIndex != null && stamp.SetIndex[0] == mCurrentIndex0)
				{
					mCurrentStamps[stamp.SetIndex[1]] = stamp;

					mSelectedStamps[stamp.SetIndex[1]] = stamp;
					mSelectedStampCount++;
				}
			}

			Content = Content.STAMP_CHANGE_ALL;
			Title = "まとめて変更";
		}

		protected override void UpdateStampList()
		{
			base.UpdateStampList();
			// Unowned stamps cannot be placed, so they are dropped after the base filter runs.
			mStampList = mStampList.Where(stamp=>stamp.IsGet).ToList();
		}

		protected override void AddViews()
		{
			// The panel is added before the base views so that GetMarginBottom shortens the grid
			// by the panel's height.
			AddChangeView();
			base.AddViews();
		}

		protected override void RemoveViews()
		{
			base.RemoveViews();
			RemoveChangeView();
		}

		protected override float GetMarginBottom()
		{
			if(mChangeView_mc == null)
			{
				return base.GetMarginBottom();
			}
			// The grid's bottom margin is the panel height minus 10.
			return mChangeView_mc.height - 10;
		}

		protected override void OnSelectStamp(StampBoxThumbnail thumb)
		{
			StampModel stamp = mStampList[thumb.Index];
			StampModel unselectStamp = null;
			StampModel selectStamp = null;

			// A stamp already in any slot is unselected; any other stamp is selected.
			if(Array.IndexOf(mSelectedStamps, stamp) >= 0)
			{
				unselectStamp = stamp;
			}
			else
			{
				selectStamp = stamp;
			}

			// 選択しているスタンプ数がいっぱいの場合
			if(selectStamp != null && mSelectedStampCount >= mSelectedStamps.Length)
			{
				AlertsFactory.CreateCantSelectStampForTooMany(CameraHelper.AlertLayer, mSelectedStamps.Length);
				return;
			}

			// Slots are scanned in order. Unselecting clears the slot that holds the stamp, and
			// selecting takes the first empty slot. Example: with slots [A, null, C], a new D goes
			// into slot 1.
			for(int i = 0, l = mSelectedStamps.Length; i < l; i++)
			{
				StampModel currentSelectedStamp = mSelectedStamps[i];

				// Unselect
				if(currentSelectedStamp != null && currentSelectedStamp == unselectStamp)
				{
					mSelectedStamps[i] = null;
					mSelectedStampCount--;
					break;
				}

				// Select
				if(currentSelectedStamp == null && selectStamp != null)
				{
					// 他のページのスタンプを選択している場合
					if(selectStamp.SetIndex != null && selectStamp.SetIndex[0] != mCurrentIndex0)
					{
						// The chosen slot index is passed on so the slot can be filled only after
						// the user confirms.
						AlertSelectedStamp(selectStamp, i);
						return;
					}
					else
					{
						mSelectedStamps[i] = selectStamp;
						mSelectedStampCount++;
					}
					break;
				}
			}

			UpdateSelectedThumbnails();
			UpdateStampBoxView();
		}

		protected override void UpdateStampThumbnail(StampBoxThumbnail thumb)
		{
			base.UpdateStampThumbnail(thumb);

			// A cell is checked when its stamp is in any slot. Every cell's enabled state is false
			// once mSelectedStampCount reaches the slot count.
			StampModel stamp = mStampList[thumb.Index];

			// check
			thumb.UpdateStampChecked(Array.IndexOf(mSelectedStamps, stamp) >= 0);

			// enabled
			thumb.UpdateEnabled(mSelectedStampCount < mSelectedStamps.Length);
		}

		// ChangeView

		private void AddChangeView()
		{
			mChangeView_mc = LinkageSWF.CreateMovieClip(LinkageSWF.STAMP_BOX, "StampChangeAllView");
			mView_mc.addChild(mChangeView_mc);
			mChangeView_mc.scaleY = mChangeView_mc.scaleX = LayoutUtils.SCALE_X_EXCLUDE_TAB_NAV_BAR;
			// Scaled first, then placed directly above the tab bar using its scaled height.
			mChangeView_mc.y = LayoutUtils.STAGE_H - LayoutUtils.TAB_BAR_H - mChangeView_mc.height;

			// ok_btn
			MovieClip okBtn = mChangeView_mc.getChildByName("ok_btn") as MovieClip;
			mOK_btn = new UIShiftDownButton(okBtn, (UIButton btn)=>{ ChangeAll(); });

			// clear_btn
			MovieClip clearBtn = mChangeView_mc.getChildByName("clear_btn") as MovieClip;
			mClear_btn = new UIShiftDownButton(clearBtn, (UIButton btn)=>{
				// Clearing replaces the selection with an empty array of the same length.
				// mCurrentStamps stays as it was, so ChangeAll still sees which stamps to remove.
				mSelectedStamps = new StampModel[mStampSet.SetCount[1]];
				mSelectedStampCount = 0;
				UpdateSelectedThumbnails();
				UpdateStampBoxView();
			});

			mSelectedStampThumbnails = new StampThumbnail[mStampSet.SetCount[1]];
			for(int i = 0, l = mSelectedStampThumbnails.Length; i < l; i++)
			{
				// Each slot thumbnail copies its position and scale from a layout child named
				// stamp_<i>_layout.
				StampThumbnail thumbnail = AddStampThumbnail(mChangeView_mc, "stamp_" + i + "_layout");
				mSelectedStampThumbnails[i] = thumbnail;
			}
			UpdateSelectedThumbnails();
		}

		private void RemoveChangeView()
		{
			if(mOK_btn != null)
			{
				mOK_btn.Destroy();
				mOK_btn = null;
			}
			if(mClear_btn != null)
			{
				mClear_btn.Destroy();
				mClear_btn = null;
			}
			if(mChangeView_mc != null)
			{
				mView_mc.removeChild(mChangeView_mc);
				mChangeView_mc = null;
			}
		}

		// Thumbnail View

		private static StampThumbnail AddStampThumbnail(MovieClip container, string layoutName)
		{
			StampThumbnail thumbnail = new StampThumbnail(null);
			container.addChild(thumbnail);
			DisplayObject thumbnailLayout = container.getChildByName(layoutName);
			thumbnail.x = thumbnailLayout.x;
			thumbnail.y = thumbnailLayout.y;
			thumbnail.scaleY = thumbnail.scaleX = thumbnailLayout.scaleX;
			thumbnail.ShowTabNum = true;
			return thumbnail;
		}

		private void UpdateSelectedThumbnails()
		{
			for(int i = 0, l = mSelectedStampThumbnails.Length; i < l; i++)
			{
				StampModel stamp = mSelectedStamps[i];
				StampThumbnail thumbnail = mSelectedStampThumbnails[i];
				// A slot thumbnail is hidden while its slot is empty.
				thumbnail.visible = !(stamp == null);
				thumbnail.UpdateStamp(stamp);
			}
		}

		// Alert

		private void AlertSelectedStamp(StampModel newSelectedStamp, int selectedIndex)
		{
			// Both page numbers are shown one-based. On a positive answer the stamp takes the slot
			// found earlier and the views refresh.
			AlertsFactory.CreateChangeStampOtherPage(CameraHelper.AlertLayer, newSelectedStamp.SetIndex[0] + 1, mCurrentIndex0 + 1, (sender, index)=>{
				if(sender.IsSelectPositive)
				{
					mSelectedStamps[selectedIndex] = newSelectedStamp;
					mSelectedStampCount++;
					UpdateSelectedThumbnails();
					UpdateStampBoxView();
				}
			});
		}

		// Save Data

		private void ChangeAll()
		{
			// Cleared so that only this save's differences are sent.
			mOrderedIndexes.Clear();
			for(int i = 0, l = mSelectedStamps.Length; i < l; i++)
			{
				// For each slot, an unchanged slot is skipped. An old stamp missing from every
				// slot maps to null, and a new stamp maps to [page, slot]. Example: old [A, B] and
				// new [B, C] give A null, B [page, 0] and C [page, 1]. B is not set to null
				// because it is still selected.
				StampModel oldStamp = mCurrentStamps[i];
				StampModel newStamp = mSelectedStamps[i];
				if(oldStamp == newStamp)
				{
					continue;
				}
				if(oldStamp != null && Array.IndexOf(mSelectedStamps, oldStamp) < 0)
				{
					mOrderedIndexes[oldStamp] = null;
				}
				if(newStamp != null)
				{
					mOrderedIndexes[newStamp] = new int[]{mCurrentIndex0, i};
				}
			}
			// With no differences, this only pops the screen and sends no request.
			SaveOrderedStampIndexes();
		}
	}
}
