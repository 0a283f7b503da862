/*
 * Banner panel for the battle top screen: it builds a frame asset, places a remotely loaded banner
 * image inside it and reports taps through the selection callback. The image is first taken from
 * ImageStore. While no material is available, the view listens to ImageStore events, applies the
 * first material whose URL matches, and then stops listening.
 */
using System;
using pumpkin.display;
using pumpkin.text;
using BraleZo.ReversiD.Views;
using BraleZo.ReversiD.Services;
using BraleZo.ReversiD.UIControls;
using UnityEngine;
using BraleZo.ReversiD.Assets;

namespace BraleZo.ReversiD.Main.Views.Battle
{
	public class BattleTopViewGWBanner : AppDisplayObjectContainer
	{
		public const float BANNER_SIZE_W = 586f;
		public const float BANNER_SIZE_H = 246f;

		string mBannerURL;
		Action mSelectedCallback;

		Banner mBanner_mc;

		public BattleTopViewGWBanner(string bannerURL, Action selectedCallback)
		{
			mBannerURL = bannerURL;
			mSelectedCallback = selectedCallback;

			// Subscribed before AddChildren so that an image arriving later for this URL can still
			// be applied; Destroy removes the handler again.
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
			// Starts 30 units above its rest position and drops to 0 with a bounce over 0.4 s,
			// while fading in over 0.2 s.
			mAsset_mc.y = -30;
			MoveTo(mAsset_mc, 0, 0, 0.4f, 0, true, "easeOutBounce");
			FadeIn(mAsset_mc, 0.2f, 0, false);
		}

		protected override void Layout()
		{
			base.Layout();

			if (mBanner_mc == null) { return; }

			// The x offset is half of the 586 banner width.
			mBanner_mc.x = -293;
			mBanner_mc.y = -335;
		}

		void AddChildren()
		{
			AddAsset(LinkageSWF.CreateMovieClip(LinkageSWF.BATTLE_TOP, "GWBannerFrame"));

			AddBanner();
		}

		void AddBanner()
		{
			// 古いバナーを削除
			RemoveBanner();

			// Without a URL no banner is created, and only the frame is shown.
			if (mBannerURL == null) { return; }

			// ローディングアイコンが回る背景Asset
			mBanner_mc = new Banner(mBannerURL, 0.2f);
			mAsset_mc.addChild(mBanner_mc);
			// The indicator sits at (293, 123), the centre of the 586×246 banner.
			mBanner_mc.ShowIndicator(293f, 123f);
			Material currentMaterial = ImageStore.Instance.GetImage(mBannerURL);

			// 現在アセット取得
			SetBannerMaterial(currentMaterial);

			// ボタン設定
			mBanner_mc.SetUpButton((Banner sender) => { Select(); });
		}

		void RemoveBanner()
		{
			if (mBanner_mc != null)
			{
				mBanner_mc.Destroy();
				mAsset_mc.removeChild(mBanner_mc);
				mBanner_mc = null;
			}
		}

		void Select()
		{
			if (mSelectedCallback != null) { mSelectedCallback(); }
		}

		private void OnImageStore(object sender, ImageStoreEventArgs args)
		{
			if (mBanner_mc == null) { return; }

			// 画像リクエストだった場合
			if (mBanner_mc != null && args.Url == mBannerURL)
			{
				SetBannerMaterial(args.Mat);
			}
		}

		private void SetBannerMaterial(Material newMaterial)
		{
			if (mBanner_mc == null) { return; }

			mBanner_mc.SetMaterial(newMaterial);
			mBanner_mc.width = BANNER_SIZE_W;
			mBanner_mc.height = BANNER_SIZE_H;

			// Once a real material arrives the handler is removed. A null material keeps the
			// subscription, so a later ImageStore event can still fill the banner.
			if (newMaterial != null) { ImageStore.Instance.ImageStoreEvent -= OnImageStore; }
		}
	}
}
