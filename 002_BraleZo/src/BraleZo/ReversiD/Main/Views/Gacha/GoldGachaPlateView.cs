/*
 * Builds the gold gacha plate from its clip, with a 1-pull and a 10-pull button whose enabled
 * state and price come from the model. It places a slide banner above the footer and writes a
 * message with today's remaining pulls. The constructor order matters because InitPlate reads the
 * footer and banner clips that AddChildren looks up. On Destroy the banner is destroyed and the
 * message field is handed back to TTFCache, where AddMessage got it.
 */
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Caches;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.UIControls;
using BraleZo.ReversiD.Views;
using pumpkin.display;
using pumpkin.swf;
using pumpkin.text;
using System;
using UnityEngine;

namespace BraleZo.ReversiD.Main.Views.Gacha
{
	public class GoldGachaPlateView : AbstractGachaPlateView
	{
		private SlideBanner mSlideBanner_mc;

		private UnityTTFBitmapTextField mMessage_txt;

		private MovieClip mContainer_mc;

		private MovieClip mBannerBase_mc;

		private MovieClip mFooter_mc;

		public GoldGachaPlateView(Main.Models.ImmutableGachaModel gacha, Action<int> selectedCallback) : base(gacha, selectedCallback)
		{
			AddChildren();
			InitPlate();
			Layout();
		}

		public override void Destroy()
		{
			if (mSlideBanner_mc != null)
			{
				mSlideBanner_mc.Destroy();
				mSlideBanner_mc = null;
			}
			TTFCache.Cache(mMessage_txt);
			base.Destroy();
		}

		protected override void Layout()
		{
			base.Layout();
		}

		private void AddChildren()
		{
			AddAsset(LinkageSWF.CreateMovieClip(LinkageSWF.GACHA, "GachaTopViewGold"));
            mContainer_mc = AppDisplayObjectContainer.AsMovieClip(mAsset_mc, "container_mc");
            mBannerBase_mc = AppDisplayObjectContainer.AsMovieClip(mContainer_mc, "bannerBase_mc");
            mFooter_mc = AppDisplayObjectContainer.AsMovieClip(mContainer_mc, "footer_mc");
		}

		private void InitPlate()
		{
			int singleTimes = 1;
			int multiTimes = 10;
			bool singleAvailable = mGacha.AvailableGoldGacha(singleTimes);
			bool multiAvailable = mGacha.AvailableGoldGacha(multiTimes);
			MovieClip singleButton_mc = AppDisplayObjectContainer.AsMovieClip(mFooter_mc, "exec_1_btn");
			MovieClip multiButton_mc = AppDisplayObjectContainer.AsMovieClip(mFooter_mc, "exec_2_btn");
			// Each button is enabled only if the model allows that many gold pulls. The required
			// gold becomes its price label, never in sale style.
			InitButtonAt(singleButton_mc, singleTimes, mGacha.GetRequiredGold(singleTimes), false, singleAvailable);
			InitButtonAt(multiButton_mc, multiTimes, mGacha.GetRequiredGold(multiTimes), false, multiAvailable);
			LoadSlideBanners();
			AddMessage(singleAvailable, multiAvailable);
		}

		private void LoadSlideBanners()
		{
			// The banner base is fixed at 285 high and the footer moved right below it, whether or
			// not a banner loads.
			Vector2 vector = new Vector2(985f, 285f);
			((DisplayObject)this.mBannerBase_mc).height = vector.y;
			((DisplayObject)this.mFooter_mc).y = ((DisplayObject)this.mBannerBase_mc).y + ((DisplayObject)this.mBannerBase_mc).height;
			if (mGacha.BannerURLs != null)
			{
				mSlideBanner_mc = new SlideBanner(mGacha.BannerURLs, vector);
				((DisplayObject)mSlideBanner_mc).x = 15f;
                ((DisplayObject)mSlideBanner_mc).y = ((DisplayObject)this.mBannerBase_mc).y;
				// Load gets the banner's center, (492.5, 142.5) for the 985 × 285 size.
				mSlideBanner_mc.Load(vector.x * 0.5f, vector.y * 0.5f);
				((DisplayObjectContainer)mContainer_mc).addChild((DisplayObject)mSlideBanner_mc);
			}
			else
			{
				Debug.LogError("Banner設定が不正です。");
			}
		}

		private void AddMessage(bool available_1, bool available_2)
		{
			TextFormat format = null;
			// A format is built only when the cache holds nothing under this key; otherwise null
			// is passed to Get.
			if (TTFCache.Empty(TTFCacheKey.GACHA_TOP_LIMIT))
			{
				format = ReversidText.CreateFormat(ReversidText.FONT_MINCYO, ReversidText.COLOR_BROWN_ULTRA_LIGHT, 38, TextFieldAlign.CENTER, false, 1.2f);
			}
			mMessage_txt = TTFCache.Get(TTFCacheKey.GACHA_TOP_LIMIT, format);
			((DisplayObjectContainer)this.mFooter_mc).addChild((DisplayObject)mMessage_txt);
			((TextField)mMessage_txt).width = 970f;
			((DisplayObject)mMessage_txt).x = 10f;
			((DisplayObject)mMessage_txt).y = 40f;
			// If either pull is possible, the remaining count is shown and colored gold. With 3
			// left, "3回" spans characters 5 to 6 after the 5-character prefix. In both branches
			// RestTimeDesc is appended and its trailing span gets a fixed color.
			if (available_1 || available_2)
			{
				string restPrefix = "今日はあと";
				string restTimesText = mGacha.GoldGachaTodayRestTimes + "回";
				((TextField)mMessage_txt).text = restPrefix + restTimesText + "引けます" + mGacha.RestTimeDesc;
				((BitmapTextField)mMessage_txt).addCharColor(restPrefix.Length, restPrefix.Length + restTimesText.Length - 1, ReversidText.COLOR_GOLD);
			}
			else
			{
				((TextField)mMessage_txt).text = "今日はもう引けません" + mGacha.RestTimeDesc;
			}
			((BitmapTextField)mMessage_txt).addCharColor(((TextField)mMessage_txt).text.Length - mGacha.RestTimeDesc.Length, ((TextField)mMessage_txt).text.Length - 1, ColorUtils.HexToColor(10196611));
		}
	}
}
