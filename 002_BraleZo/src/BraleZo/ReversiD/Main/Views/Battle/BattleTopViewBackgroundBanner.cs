/*
 * Shows one banner at a time from a banner list and reports to its owner when it is time to rotate
 * or when the shown banner is tapped. Each rebuilt cell restarts a one-shot timer, and that timer
 * only calls the ready-rotation callback. The index moves only through NextBanner, which rebuilds
 * the cell and so restarts the timer. Images that arrive later through ImageStoreEvent are applied
 * only when their URL matches the current banner.
 */
using System;
using pumpkin.display;
using UnityEngine;

using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Services;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;

namespace BraleZo.ReversiD.Main.Views.Battle
{
	public class BattleTopViewBackgroundBanner : AppDisplayObjectContainer
	{
		private const int INTERVAL = 5000;
		public const float VISIBLE_WIDTH = 966f;
		public const float VISIBLE_HEIGHT = 285f;
		public const float ACTUAL_HEIGHT = 320f;

		public ImmutableBannerModel CurrentBanner { get { return mBannerList[mCurrentIndex]; } }

		private Action mReadyRotationCallback;
		private Action<ImmutableBannerModel> mSelectCallback;
		private ImmutableBannerListModel mBannerList;
		private int mCurrentIndex = 0;

		private bool mIsActive = true;
		private int mRotationTimerId = 0;

		private MovieClip mFront_mc;
		private BannerBasicCell mBannerCell_mc;
		private MovieClip mBack_mc;

		public BattleTopViewBackgroundBanner(MovieClip asset, Rect headerRect) : base(asset)
		{
			ImageStore.Instance.ImageStoreEvent += OnImageStore;
			AddChildren();
			Layout();
		}

		public override void Destroy()
		{
			base.Destroy();
			mSelectCallback = null;
			mReadyRotationCallback = null;
			RemoveBannerCell();
			StopRotationTimer();
			ImageStore.Instance.ImageStoreEvent -= OnImageStore;
		}

		public void UpdateBannerList(ImmutableBannerListModel bannerList, Action readyRotationCallback, Action<ImmutableBannerModel> selectCallback)
		{
			mBannerList = bannerList;
			mReadyRotationCallback = readyRotationCallback;
			mSelectCallback = selectCallback;
			mCurrentIndex = 0;

			// The index is already reset to 0, and an empty list stops here, so no cell is built
			// and no rotation timer is started.
			if (mBannerList.Count == 0) return;

			LoadAllBanners();
			UpdateBannerCell();
		}

		public void NextBanner()
		{
			// Wraps to the first banner: with 3 banners, index 2 becomes 3 and is then reset to 0.
			mCurrentIndex++;
			if(mCurrentIndex >= mBannerList.Count) mCurrentIndex = 0;
			UpdateBannerCell();
		}

		/// <summary>
		/// Deactivating cancels any pending rotation; reactivating starts a fresh full INTERVAL
		/// rather than resuming the old countdown.
		/// </summary>
		public void Activate(bool isActive)
		{
			mIsActive = isActive;
			if(mIsActive) {
				StartRotationTimer();
			} else {
				StopRotationTimer();
			}
		}

		protected override void Layout()
		{
			base.Layout();
		}

		private void AddChildren()
		{
			mFront_mc = AsMovieClip(mAsset_mc, "front_mc");
			mFront_mc.mouseEnabled = false;
		}

		private void AddBannerCell(ImmutableBannerModel banner)
		{
			// Only one cell exists at a time, so the previous one is detached and destroyed before
			// the new one is created.
			RemoveBannerCell();
			mBannerCell_mc = BannerBasicCell.Create(banner, sender => {
				Select();
			});
			mAsset_mc.addChild(mBannerCell_mc);
		}

		private void RemoveBannerCell()
		{
			if(mBannerCell_mc != null) {
				mAsset_mc.removeChild(mBannerCell_mc);
				mBannerCell_mc.Destroy();
				mBannerCell_mc = null;
			}
		}

		private void UpdateBannerCell()
		{
			AddBannerCell(CurrentBanner);

			// Event cells take the banner's event area and rotate their own messages instead of
			// getting a banner image. Other cells take whatever ImageStore returns now, and later
			// arrivals come through OnImageStore.
			if(mBannerCell_mc is BannerEventCell) {
				var cell = mBannerCell_mc as BannerEventCell;
				cell.Update(CurrentBanner.EventArea);
				cell.StartRotateMessageIfExists();
			} else {
				mBannerCell_mc.Update(CurrentBanner);
				mBannerCell_mc.SetBannerImage(ImageStore.Instance.GetImage(CurrentBanner.BannerURL));
			}

			StartRotationTimer();
		}

		private void StartRotationTimer()
		{
			StopRotationTimer();

			// Stopping first keeps at most one pending timeout; while inactive, or with one banner
			// or fewer, nothing is scheduled.
			if (!mIsActive || mBannerList.Count <= 1) return;

			mRotationTimerId = Timer.SetTimeout(INTERVAL, () => { ReadyRotation (); });
		}

		private void StopRotationTimer()
		{
			Timer.ClearTimeout(mRotationTimerId);
		}

		private void ReadyRotation()
		{
			if (mReadyRotationCallback != null) mReadyRotationCallback.Invoke();
		}

		private void Select()
		{
			if (mSelectCallback != null) mSelectCallback.Invoke(CurrentBanner);
		}

		private void LoadAllBanners()
		{
			// The returned images are discarded; these calls only request every banner's image up
			// front.
			foreach (ImmutableBannerModel banner in mBannerList) ImageStore.Instance.GetImage(banner.BannerURL);
		}

		private void OnImageStore (object sender, ImageStoreEventArgs args)
		{
			if (mBannerCell_mc == null) return;

			if(args.Url == CurrentBanner.BannerURL) {
				mBannerCell_mc.SetBannerImage(args.Mat);
			}
		}
	}
}
