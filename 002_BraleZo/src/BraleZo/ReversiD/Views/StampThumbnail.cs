/*
 * Draws one stamp cell. It either builds its own "StampThumbnailButton" asset or wraps a clip that
 * the caller supplies. UpdateStamp puts the asset on frame 1 when there is no stamp and frame 2
 * when there is one, and then picks the thumbnail frame from the stamp id. The checked and enabled
 * states together decide the tint and click sound, and both are recomputed whenever either state
 * changes. Without a select callback no button is created, so tapping, long touch and sound
 * settings have no effect.
 */
using pumpkin.display;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Main.Views;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.UIControls;
using System;
using UnityEngine;

namespace BraleZo.ReversiD.Views
{
	public class StampThumbnail : AppDisplayObjectContainer, IGridCell
	{
		/// <summary>
		/// Fixed 310 by 210 size reported to grids through IGridCell.CellSize.
		/// </summary>
		private static readonly Vector2 CELL_SIZE = new Vector2(310, 210);
		
		protected MovieClip mStampThumb_mc;
		private MovieClip mThumb_mc;
		private UIShiftDownButton mButton;
		private Action<StampThumbnail> mSelectCallback;
		private MovieClip mCheckMark_mc;
		private MovieClip mTabNum_mc;
		private bool mIsChecked;
		
		public StampThumbnail()
		{
		}
		
		public StampThumbnail(Action<StampThumbnail> selectCallback)
		{
			mSelectCallback = selectCallback;
			
			var mc = LinkageSWF.CreateMovieClip(LinkageSWF.COMMON_STAMP_UI, "StampThumbnailButton");
			mc.mouseChildrenEnabled = false;
			mc.stopAll();
			AddAsset(mc);
			AddChildren();
		}
		
		public StampThumbnail(MovieClip asset, Action<StampThumbnail> selectCallback)
			: base(asset)
		{
			mSelectCallback = selectCallback;
			AddChildren();
		}
		
		public override void Destroy() {
			if (mButton != null)
			{
				mButton.Destroy();
				mButton = null;
			}
			mSelectCallback = null;
			
			base.Destroy();
		}
		
		public int Index { get; set; }

		public Vector2 CellSize {
			get {
				return CELL_SIZE;
			}
		}
		
		public bool ShowTabNum { get; set; }

		public bool IsLongTouch {
			get {
				return mButton != null && mButton.IsLongTouch;
			}
		}
		
		public void UpdateStamp(IStamp stamp)
		{
			var asset_mc = mAsset_mc as MovieClip;
			bool isEmpty = stamp == null;
			// Frame 1 is the empty look and frame 2 is the stamp look.
			asset_mc.gotoAndStop(isEmpty ? 1 : 2);
			asset_mc.stopAll();
			if (!isEmpty)
			{
				// The child clips are looked up only the first time a stamp is shown, after frame
				// 2 has been entered, and are reused after that.
				if (mStampThumb_mc == null)
				{
					mStampThumb_mc = asset_mc.AsMovieClip("stampthumb_mc");
					mThumb_mc = mStampThumb_mc.AsMovieClip("thumb_mc");
					mTabNum_mc = mStampThumb_mc.AsMovieClip("tabnum_mc");
				}
				// The thumbnail clip's frame number is the stamp Id itself.
				mThumb_mc.gotoAndStop(stamp.Id);
				UpdateTabNum(stamp.SetIndex);
			}
			if (mButton != null)
			{
				// Long touch is allowed only on a cell that holds a stamp.
				mButton.EnabledLongTouch = !isEmpty;
			}
		}
		
		public virtual void UpdateStampChecked(bool isChecked)
		{
			mIsChecked = isChecked;
			var asset_mc = mAsset_mc as MovieClip;
			if (mIsChecked)
			{
				if (mCheckMark_mc == null)
				{
					mCheckMark_mc = LinkageSWF.CreateMovieClip(LinkageSWF.MAIN_PIECE, "PieceChecked");
					// The check mark is created once at a fixed offset, then added or removed on
					// later calls.
					mCheckMark_mc.x = 269;
					mCheckMark_mc.y = 17;
				}
				asset_mc.addChild (mCheckMark_mc);
			}
			else if (mCheckMark_mc != null)
			{
				asset_mc.removeChild(mCheckMark_mc);
			}
			UpdateButtonSE();
			UpdateColor();
		}
		
		bool mEnabled = true;
		public void UpdateEnabled(bool enabled)
		{
			mEnabled = enabled;
			UpdateButtonSE();
			UpdateColor();
		}
		
		protected void UpdateTabNum(int[] setIndex)
		{
			if (mTabNum_mc == null)
			{
				return;
			}
			
			// The tab number appears only when ShowTabNum is set and the stamp has a SetIndex. Its
			// frame is the tab index plus one, so [2,5] shows frame 3.
			mTabNum_mc.visible = setIndex != null && ShowTabNum;
			if (mTabNum_mc.visible)
			{
				mTabNum_mc.gotoAndStop(setIndex[0] + 1);
			}
		}

		private void AddChildren()
		{
			if (mSelectCallback == null)
			{
				return;
			}
			// UIButton create
			mButton = new UIShiftDownButton(mAsset_mc, sender => mSelectCallback(this));
		}
		
		private void UpdateColor()
		{
			if (mStampThumb_mc == null)
			{
				return;
			}
			// The normal colour is used only when the cell is both unchecked and enabled. Being
			// checked or being disabled darkens it.
			mStampThumb_mc.colorTransform = !mIsChecked && mEnabled ? Thumbnail.NORMAL_COLOR : Thumbnail.DARKNESS_COLOR;
		}
		
		private void UpdateButtonSE()
		{
			if (mButton == null)
			{
				return;
			}
			// sfx_sys003 plays only when the cell is unchecked and disabled; every other
			// combination plays sfx_sys002. So a checked but enabled cell is darkened yet still
			// plays sfx_sys002.
			mButton.SeClickEnabled = !mIsChecked && !mEnabled ? "sfx_sys003" : "sfx_sys002";
		}
	}
}
