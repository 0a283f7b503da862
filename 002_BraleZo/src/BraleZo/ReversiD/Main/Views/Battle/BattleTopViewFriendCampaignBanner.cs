/*
 * Displays a single campaign banner image inside a framed asset and reports taps through the
 * selected callback. The image comes from ImageStore when the banner is built. If no image is
 * ready, the view listens to ImageStoreEvent, applies the first matching image, and unsubscribes
 * once a non-null material has been set. Show drops the asset from 30 units above into place with
 * a bounce while fading it in.
 */
using System;
using pumpkin.display;
using UnityEngine;

using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Services;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;


namespace BraleZo.ReversiD.Main.Views.Battle
{
	public class BattleTopViewFriendCampaignBanner : AppDisplayObjectContainer
	{
		public const float BANNER_SIZE_W = 586f;
		public const float BANNER_SIZE_H = 246f;

		private string mBannerURL;
		private Action mSelectedCallback;

		private Banner mBanner_mc;

		public BattleTopViewFriendCampaignBanner(string bannerURL, Action selectedCallback)
		{
			mBannerURL = bannerURL;
			mSelectedCallback = selectedCallback;
			ImageStore.Instance.ImageStoreEvent += OnImageStore;
			AddChildren();
			Layout();
		}

		public override void Destroy()
		{
			base.Destroy();
			RemoveBanner();
			mSelectedCallback = null;
			mBannerURL = null;
			ImageStore.Instance.ImageStoreEvent -= OnImageStore;
		}

		public void Show()
		{
			mAsset_mc.y = -30f;
			MoveTo(mAsset_mc, 0, 0, 0.4f, 0, true, "easeOutBounce");
			FadeIn(mAsset_mc, 0.2f, 0, false, "linear");
		}

		protected override void Layout()
		{
			base.Layout();
			if (mBanner_mc == null) return;
			// -293 is half of BANNER_SIZE_W, which centres the banner horizontally on the asset
			// origin.
			mBanner_mc.x = -293f;
			mBanner_mc.y = -335f;
		}

		private void AddChildren()
		{
			AddAsset(LinkageSWF.CreateMovieClip(LinkageSWF.BATTLE_TOP, "GWBannerFrame"));
			AddBanner();
		}

		private void AddBanner()
		{
			RemoveBanner();
			// With no URL, no banner is built, and the ImageStore subscription stays until
			// Destroy.
			if(mBannerURL == null) return;

			mBanner_mc = new Banner(mBannerURL, 0.2f);
			mAsset_mc.addChild(mBanner_mc);
			// 293 and 123 are half the banner's width and height, which places the indicator at
			// its centre.
			mBanner_mc.ShowIndicator(293f, 123f);

			var material = ImageStore.Instance.GetImage(mBannerURL);
			SetBannerMaterial(material);

			mBanner_mc.SetUpButton(sender => {
				Select();
			});
		}

		private void RemoveBanner()
		{
			if(mBanner_mc != null) {
				mBanner_mc.Destroy();
				mAsset_mc.removeChild(mBanner_mc);
				mBanner_mc = null;
			}
		}

		private void Select()
		{
			if(mSelectedCallback != null) mSelectedCallback.Invoke();
		}

		private void OnImageStore (object sender, ImageStoreEventArgs args)
		{
			if (mBanner_mc == null) return;

			if(mBanner_mc != null && args.Url == mBannerURL) {
				SetBannerMaterial(args.Mat);
			}
		}

		private void SetBannerMaterial(Material newMaterial)
		{
			if (mBanner_mc == null) return;

			mBanner_mc.SetMaterial(newMaterial);
			// The size is reapplied after every material change, so the banner stays 586 by 246
			// whatever the image's size.
			mBanner_mc.width = BANNER_SIZE_W;
			mBanner_mc.height = BANNER_SIZE_H;

			if(newMaterial != null) {
				ImageStore.Instance.ImageStoreEvent -= OnImageStore;
			}
		}
	}
}
