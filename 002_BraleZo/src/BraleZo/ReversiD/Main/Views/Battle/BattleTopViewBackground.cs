/*
 * Lays out the battle top header as a banner carousel with a front clip drawn over it, both sized
 * from the header rectangle passed in. Show hands the banner list to the banner view. Whenever the
 * banner view signals, LipSync animates the front clip and advances to the next banner once the
 * lips close. One second after Show, the opening lip animation starts if banners exist.
 */
using UnityEngine;
using pumpkin.display;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Main.Views;
using BraleZo.ReversiD.UIControls;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;
using BraleZo.ReversiD.Main.Helpers;

namespace BraleZo.ReversiD.Main.Views.Battle
{
	public class BattleTopViewBackground : AppDisplayObjectContainer
	{
		private Rect mHeaderRect;
		private BattleTopViewBackgroundFront mFrontView_mc;
		private BattleTopViewBackgroundBanner mBannerView_mc;
		
		public BattleTopViewBackground(MovieClip asset, Rect headerRect) : base(asset)
		{
		
			mHeaderRect = headerRect;
			
			AddChildren();
			// Layout reads both child views, so it must follow AddChildren.
			Layout();
		}

		public override void Destroy()
		{
			base.Destroy();

			// Both children are created together, so checking one guards both and makes a second
			// Destroy harmless.
			if ( mFrontView_mc != null ) {
				mFrontView_mc.Destroy();
				mBannerView_mc.Destroy();
				mFrontView_mc = null;
				mBannerView_mc = null;
			}
		}

		public void Show(ImmutableBannerListModel bannerList, System.Action<ImmutableBannerModel> selectCallback)
		{
			mBannerView_mc.UpdateBannerList(
			bannerList, () =>
			{
				LipSync(
				() =>
				{
					mBannerView_mc.NextBanner();
				});
			},
			( banner ) =>
			{
				selectCallback(banner);
			});

			// The delayed start checks whether the banner view was nulled, so a Destroy within
			// that second skips the animation.
			Timer.SetTimeout(1000f, () =>
			{
				if ( mBannerView_mc == null ) return;
				if ( bannerList.Count > 0 ) {
					mFrontView_mc.StartFirstOpenLip();
				}
			});
		}

		public void Activate(bool isActive)
		{
			if ( mBannerView_mc == null ) return;

			mBannerView_mc.Activate(isActive);
		}
		
		protected override void Layout()
		{
			base.Layout();
		
			Scale(mFrontView_mc, LayoutUtils.SCALE_X);

			// banner
			float headerScale				= mHeaderRect.width / 1024f;
			float bannerMaxWidthAtOriginal	= 966;
			float headerHeight				= 285;
			float bannerMaxWidth			= bannerMaxWidthAtOriginal * headerScale;
			// Example: a 768-wide header gives scale 0.75, a banner width of 724.5 and a height of
			// 213.75. The banner is centred horizontally on the stage and vertically on the
			// header.
			float bannerHeight				= headerHeight * headerScale;
		
			Scale(mBannerView_mc,  headerScale);
			mBannerView_mc.x				= (LayoutUtils.STAGE_W - bannerMaxWidth) * 0.5f;
			mBannerView_mc.y				= mHeaderRect.center.y - bannerHeight * 0.5f;
		
			//mFrontView_mc
			float frontMaxHeightAtOriginal	= 320;
			float frontMaxHeight			= frontMaxHeightAtOriginal * headerScale;
		
			mFrontView_mc.x					= mHeaderRect.center.x;
			// The front sits half its scaled maximum height below the banner top. At scale 0.75
			// that is 320 × 0.75 / 2 = 120.
			mFrontView_mc.y					= mBannerView_mc.y + frontMaxHeight * 0.5f;
		}

		private void AddChildren()
		{
			// HACK
			// レイアウト決定時にレイアウトがおかしくなる不具合に対応
			visible = false;
			
			AddBanner();
			// The banner is inserted at index 0 and the front at index 1, so the front draws above
			// the banner.
			AddFront();
			
			visible = true;
		}
		
		private void AddFront()
		{
			MovieClip asset_mc			= AsMovieClip(mAsset_mc, "front_mc");
			mFrontView_mc					= new BattleTopViewBackgroundFront(asset_mc, mHeaderRect);
			mAsset_mc.addChildAt(mFrontView_mc, 1);
		}

		private void AddBanner()
		{
			MovieClip asset_mc				= AsMovieClip(mAsset_mc, "banner_mc");
			mBannerView_mc				= new BattleTopViewBackgroundBanner(asset_mc, mHeaderRect);
			mAsset_mc.addChildAt(mBannerView_mc, 0);
		}

		private void LipSync(System.Action closeCallback, System.Action openCallback = null)
		{
			mFrontView_mc.LipSync(1.4f,
			() =>
			{
				if ( closeCallback != null ) closeCallback();
			},
			() =>
			{
				if ( openCallback != null ) openCallback();
			});
		}
	}
}
