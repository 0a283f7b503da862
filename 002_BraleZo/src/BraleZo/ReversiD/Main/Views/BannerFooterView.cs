/*
 * Footer strip holding a sliding banner carousel, scaled to the width of the layout rect below the
 * header and nav bar and pinned to that rect's bottom. The constructor builds the base clip and
 * carousel before Layout, because Layout reads the base clip's width and BaseHeight.
 */
using System.Collections.Generic;
using pumpkin.display;
using UnityEngine;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;

namespace BraleZo.ReversiD.Main.Views
{
	public class BannerFooterView : AppDisplayObjectContainer
	{
		const float PSD_FOOTER_HEIGHT       = 292f;
		const float PSD_SHORT_FOOTER_HEIGHT = 271f;

		List<IBanner> mBannerList;
		System.Action<IBanner> mBannerSelectCallback;

		SlideBannerView mSlideBanner_mc;
		MovieClip mBase_mc;

		public BannerFooterView(List<IBanner> bannerList, System.Action<IBanner> bannerSelectCallback)
		{
			mBannerList           = bannerList;
			mBannerSelectCallback = bannerSelectCallback;

			AddChildren();
			Layout();
		}

		public float BaseHeight
		{
			get
			{
				// A single banner or none uses the shorter artwork height, and the result is in
				// scaled units, so 292 at scale 0.75 gives 219.
				float height = mBannerList != null && mBannerList.Count > 1
				               ? PSD_FOOTER_HEIGHT
				               : PSD_SHORT_FOOTER_HEIGHT;
				return height * mAsset_mc.scaleX;
			}
		}

		public override void Destroy()
		{
			RemoveSlideBanner();

			base.Destroy();
		}

		protected override void Layout()
		{
			base.Layout();

			var      rect  = LayoutUtils.RECT_EXCLUDE_PROFILE_HEADER_NAV_BAR;
			// The artwork is 1024 wide, so a 768-wide rect scales it by 0.75.
			float    scale = rect.width / 1024f;
			
			Scale       (mAsset_mc, scale);
			mAsset_mc.x =  (LayoutUtils.STAGE_W - mBase_mc.width * scale) * 0.5f;
			// Places the footer so its bottom lands one unit below the rect's bottom edge.
			mAsset_mc.y =  rect.yMax + 1      - BaseHeight;
		}

		void AddChildren()
		{
			AddAsset(null);
			
			mBase_mc = LinkageSWF.CreateMovieClip(LinkageSWF.BATTLE_COMMON, "BannerFooterView");
			mAsset_mc.addChild(mBase_mc);

			AddSlideBanner();
		}

		void AddSlideBanner()
		{
			// The wrapper reads the callback field only when a banner is chosen.
			mSlideBanner_mc = new SlideBannerView(mBannerList, new Vector2(936, 216), 5f, delegate (IBanner banner) { mBannerSelectCallback(banner); });
			mAsset_mc.addChild(mSlideBanner_mc);
			mSlideBanner_mc.x = 214f;
			mSlideBanner_mc.y = 31f;
		}

		void RemoveSlideBanner()
		{
			if (mSlideBanner_mc != null)
			{
				mSlideBanner_mc.Destroy();
				mSlideBanner_mc = null;
			}
		}
	}
}
