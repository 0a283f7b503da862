/*
 * Shows one remote banner image at a fixed size, with an optional tap button and duration footer,
 * and a loading indicator until the image arrives. Update clears the previous banner's drawing,
 * footer and button. It then draws a cached image at once, or waits for ImageStore to raise an
 * event for the same URL. The event subscription made in the constructor is dropped in Destroy.
 */
using UnityEngine;
using pumpkin.display;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Main.Views;
using BraleZo.ReversiD.Services;
using BraleZo.ReversiD.UIControls;
using BraleZo.ReversiD.Utils;

namespace BraleZo.ReversiD.Views
{
	/// <summary>バナービュー</summary>
	public class BannerView : AppDisplayObjectContainer
	{
		Vector2              mBannerSize;
		UIButton             mButton;
		System.Action<IBanner> mSelectCallback;

		MovieClip                     mBanner_mc;
		RotationMessageDurationView mFooter_mc;
		ActivityIndicator             mIndicator_mc;

		public IBanner Banner { get; private set; }
		
		public BannerView(Vector2 size, System.Action<IBanner> selectCallback)
		{
			mBannerSize = size;
			mSelectCallback = selectCallback;
			mBanner_mc      = new MovieClip();
			base.addChild(mBanner_mc);

			ImageStore.Instance.ImageStoreEvent += OnImageStore;
		}
		
		public override void Destroy()
		{
			ImageStore.Instance.ImageStoreEvent -= OnImageStore;

			Reset();
			RemoveIndicator();

			base.Destroy();
		}

		public void Update(IBanner nweBanner)
		{
			Reset();
			
			Banner = nweBanner;
			SetButton();
			AddFooter();
			AddIndicator();

			// A null result leaves the indicator spinning until OnImageStore delivers the image.
			SetMaterial(ImageStore.Instance.GetImage(Banner.BannerUrl));
		}
		
		public void SetMaterial(Material material)
		{
			if (material == null)
			{
				return;
			}

			UniSWFUtils.DrawMaterial(material, mBanner_mc);
			// Stretches the drawn image to the configured size whatever its source size.
			mBanner_mc.width  = mBannerSize.x;
			mBanner_mc.height = mBannerSize.y;

			RemoveIndicator();
		}

		public void Clear()
		{
			mBanner_mc.graphics.clear();
		}
		
		void Reset()
		{
			Clear();
			RemoveFooter();
			DestroyButton();
		}

		void SetButton()
		{
			// There is no button without both a web URL and a callback, so in that case the banner
			// cannot be tapped.
			if (!string.IsNullOrEmpty(Banner.WebUrl) && mSelectCallback != null)
			{
				mButton = new UIButton(this, delegate (UIButton sender) { mSelectCallback(Banner); });
			}
		}

		void AddFooter()
		{
			if (Banner.HasDuration)
			{
				// The footer band starts 40 units above the banner's bottom and spans its full
				// width.
				mFooter_mc = new RotationMessageDurationView(null, mBannerSize.y - 40, mBannerSize.x);
				mFooter_mc.Update(ColorUtils.HexToColor(0x1d9577), Banner.ToTime);
				base.addChild(mFooter_mc);
			}
		}

		void RemoveFooter()
		{
			if (mFooter_mc != null)
			{
				mFooter_mc.Destroy();
				mFooter_mc = null;
			}
		}

		void DestroyButton()
		{
			if (mButton != null)
			{
				mButton.Destroy();
				mButton = null;
			}
		}

		void OnImageStore(object sender, ImageStoreEventArgs args)
		{
			// Ignores images for other URLs and any that arrive before the first Update.
			if (Banner == null || args.Url != Banner.BannerUrl)
			{
				return;
			}
			SetMaterial(args.Mat);
		}

		void AddIndicator()
		{
			// Reset leaves the indicator in place, so repeated Update calls before an image loads
			// keep a single spinner.
			if (mIndicator_mc != null)
			{
				return;
			}

			mIndicator_mc = new ActivityIndicator(ActivityIndicatorStyle.LOADING);
			base.addChild(mIndicator_mc);

			mIndicator_mc.x = mBannerSize.x * 0.5f;
			mIndicator_mc.y = mBannerSize.y * 0.5f;

			mIndicator_mc.StartAnimation();
		}

		void RemoveIndicator()
		{
			if (mIndicator_mc != null)
			{
				mIndicator_mc.Destroy();
				base.removeChild(mIndicator_mc);
				mIndicator_mc = null;
			}
		}
	}
}
