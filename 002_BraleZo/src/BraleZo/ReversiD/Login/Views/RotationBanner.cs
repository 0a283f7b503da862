/*
 * Shows banner images one at a time inside a clip the width of the stage. When there is more than
 * one, it switches to the next every ROTATION_INTERVAL. Every image URL is requested from
 * ImageStore up front, and ImageStoreEvent re-runs UpdateBanner when the current image arrives.
 * UpdateBanner restarts the rotation timer. Tapping opens the current link. Destroy unsubscribes
 * and clears the timer.
 */
using System;
using System.Collections.Generic;
using SimpleJSON;
using pumpkin.events;
using pumpkin.display;
using BraleZo.ReversiD.Views;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Services;

namespace BraleZo.ReversiD.Login.Views
{
	public class RotationBanner : AppDisplayObjectContainer
	{
		public const int PSD_WIDTH = 1024;
		/// <summary>
		/// Multiplied by SCALE_X to give the clip height.
		/// </summary>
		public const int PSD_HEIGHT = 246;
		
		public const int ROTATION_INTERVAL = 7000;
		
		private List<JSONNode> mBanners;
		private int mTimerId;
		/// <summary>
		/// Index into mBanners. It wraps to 0 after the last entry.
		/// </summary>
		private int mIndex;
		
		BackgroundView mBg_mc;
		Banner mBanner_mc;
		ActivityIndicator mIndicator_mc;
		
		public RotationBanner (List<JSONNode> banners)
		{
			mBanners = banners;
			
			this.AddChildren ();
			this.LoadBanners ();
			this.UpdateBanner ();
			
			Layout ();
			FadeIn (this, 0.3f, 0.3f);
		}
		
		public override void Destroy ()
		{
			ImageStore.Instance.ImageStoreEvent -= this.OnImageStore;
			Timer.ClearTimeout (mTimerId);
			
			if (mBg_mc != null) {
				mBg_mc.Destroy ();
				mIndicator_mc.Destroy ();
				mBg_mc = null;
				mIndicator_mc = null;
			}
			
			base.Destroy ();
		}

		public string CurrentImageURL {
	 		get {
				// Assumes a non-empty list. LoginViewController builds a banner only when the
				// count is above 0.
				return (string)mBanners [mIndex] ["image_url"];
			}
		}
		
		public string CurrentLink {
			get {
				return (string)mBanners [mIndex] ["link"];
			}
		}
		
		protected override void Layout ()
		{
			base.Layout ();
			
			mIndicator_mc.x = this.clipRect.width * 0.5f;
			mIndicator_mc.y = this.clipRect.height * 0.5f;
			Scale (mIndicator_mc, LayoutUtils.SCALE_X);
		}

		private void AddChildren ()
		{
			mBg_mc = new BackgroundView (1);
			addChild (mBg_mc);
			
			this.clipRect =
				new UnityEngine.Rect (
					0,
					0,
					LayoutUtils.STAGE_W,
					LayoutUtils.SCALE_X * PSD_HEIGHT
				);
			
			mIndicator_mc = new ActivityIndicator (ActivityIndicatorStyle.LOADING);
			addChild (mIndicator_mc);
			
			mBanner_mc = new Banner (null);
			
			addChild (mBanner_mc);
			
			mBanner_mc.SetUpButton (delegate(Banner sender) {
				UnityEngine.Application.OpenURL (CurrentLink);
			});
			mBanner_mc.Button.DisabledColor = UnityEngine.Color.white;
		}

		private void LoadBanners ()
		{
			//  Banner Event
			ImageStore.Instance.ImageStoreEvent += this.OnImageStore;
			
			// 表示しなくてもロードしておく
			foreach (JSONNode banner in mBanners) {
				ImageStore.Instance.GetImage ((string)banner ["image_url"]);
			}
		}

		private void OnImageStore (object sender, ImageStoreEventArgs args)
		{
			// Loads of banners that are not currently shown are ignored.
			if (args.Url == this.CurrentImageURL) {
				this.UpdateBanner ();
			}
		}
		
		private void UpdateBanner ()
		{
			UnityEngine.Material mat = ImageStore.Instance.GetImage (this.CurrentImageURL);
			// If the image has not loaded yet, the material is cleared and no timer starts.
			// Rotation resumes when OnImageStore reports this URL.
			if (mat == null) {
				mBanner_mc.SetMaterial (null);
				return;
			}

			mBanner_mc.SetMaterial (mat);
			
			// Scales to fill the clip. For example, a 1024x200 image in a 1024x246 clip is scaled
			// by 1.23 to 1259.52x246, and x = -117.76 centres it. The clip crops the overflow.
			mBanner_mc.width = this.clipRect.width;
			mBanner_mc.scaleY = mBanner_mc.scaleX;
			if (mBanner_mc.height < this.clipRect.height) {
				mBanner_mc.height = this.clipRect.height;
				mBanner_mc.scaleX = mBanner_mc.scaleY;
			}
			
			mBanner_mc.x = (this.clipRect.width - mBanner_mc.width) * 0.5f;
			mBanner_mc.y = (this.clipRect.height - mBanner_mc.height) * 0.5f;
			
			// The tap button is disabled when the current link is null or empty.
			mBanner_mc.Button.Enabled = !string.IsNullOrEmpty (this.CurrentLink);
			
			StartTimer ();
		}

		private void StartTimer ()
		{
			// A single banner never rotates.
			if (mBanners.Count > 1) {
				// Clears the previous timeout so that repeated UpdateBanner calls, for example
				// from image events, do not stack timers.
				Timer.ClearTimeout (mTimerId);
				mTimerId = Timer.SetTimeout (ROTATION_INTERVAL, delegate {
					mIndex++;
					if (mIndex >= mBanners.Count) {
						mIndex = 0;
					}
					UpdateBanner ();
				}, GetType().Name);
			}
		}
	}
}
