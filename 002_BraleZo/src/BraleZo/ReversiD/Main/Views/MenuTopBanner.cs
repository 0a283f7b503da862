/*
 * Shows a remote banner image, listening on the shared ImageStore for its URL. It subscribes
 * before asking the store for the image, so any later store notification for this URL sets the
 * material. Destroy unsubscribes and destroys the banner.
 */
using pumpkin.events;
using pumpkin.display;

using BraleZo.ReversiD;
using BraleZo.ReversiD.Views;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Services;

using BraleZo.ReversiD.Main.Models;

using Unity = UnityEngine;

namespace BraleZo.ReversiD.Main.Views
{
	public class MenuTopBanner
		: BraleZo.ReversiD.Views.AppDisplayObjectContainer
	{
		private ImmutableMenuTopBannerModel mBannerData;

		// Banner
		private Banner mBanner_mc;

		public MenuTopBanner(ImmutableMenuTopBannerModel banner)
		{
			ImageStore.Instance.ImageStoreEvent += OnImageStore;

			mBannerData = banner;
			AddChildren();
			LoadBanner();
			Layout();
		}

		public override void Destroy()
		{
			ImageStore.Instance.ImageStoreEvent -= OnImageStore;

			if (mBanner_mc != null)
			{
				mBanner_mc.Destroy();
				mBanner_mc = null;
			}

			base.Destroy();
		}

		protected override void Layout()
		{
			base.Layout();
		}

		private void AddChildren()
		{
			// The banner starts with a clear colour and a visible indicator until a material is
			// set.
			mBanner_mc = new Banner(mBannerData.ImageUrl, mBannerData.Width, mBannerData.Height, Unity.Color.clear);
			mBanner_mc.ShowIndicator();
			addChild(mBanner_mc);
		}

		private void LoadBanner()
		{
			// Whatever the store returns now is applied right away. Any later notification for the
			// same URL replaces it in OnImageStore.
			Unity.Material mat = ImageStore.Instance.GetImage(mBanner_mc.BannerURL);
			mBanner_mc.SetMaterial(mat);
		}

		private void OnImageStore(object sender, ImageStoreEventArgs args)
		{
			// The store event is shared, so only notifications for this banner's URL are applied.
			if (args.Url == mBanner_mc.BannerURL)
			{
				mBanner_mc.SetMaterial(args.Mat);
			}
		}
	}
}
