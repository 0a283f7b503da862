/*
 * Draws one threshold bar. It picks the active or grey base frame, then builds a from–to rank
 * range out of bitmap-font numbers in its own container. The range is scaled to fit between fixed
 * margins and placed to the left of the asset's origin. Inactive bars are dimmed to half alpha
 * and, when the player has a cup, shifted down by 10.
 */
using UnityEngine;
using pumpkin.display;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;
using BraleZo.ReversiD.Main.Helpers;
using BraleZo.ReversiD.Main.Utils;

namespace BraleZo.ReversiD.Main.Views.Battle {
	/**
	 * カップ進捗プレート_右_バー
	 */
	public class CupProgressPlateRightBar : AppDisplayObjectContainer {
		/**
		 * ベース。
		 */
		private DisplayObjectContainer mNumbers_mc;

		/**
		 * 下限。
		 */
		private BitmapFontDisplay mFrom_mc;

		/**
		 * ハイフン。
		 */
		private BitmapFontDisplay mHyphn_mc;

		/**
		 * 上限。
		 */
		private BitmapFontDisplay mTo_mc;

		public CupProgressPlateRightBar(MovieClip asset, bool existTitleId, bool active, long from, long to, bool isLast)
			: base(asset)
		{
			AddChildren(existTitleId, active, from, to, isLast);
		}

		override public void Destroy()
		{
			base.Destroy();
			//mFrom_mc,mTo_mc,mHyphn_mcは個別にDestroy処理が必要
			if(mFrom_mc != null) {
				mFrom_mc.Destroy();
				// Each field is nulled after it is destroyed so a repeated Destroy does not
				// destroy it twice.
				mFrom_mc = null;
			}
			if(mTo_mc != null) {
				mTo_mc.Destroy();
				mTo_mc = null;
			}
			if(mHyphn_mc != null) {
				mHyphn_mc.Destroy();
				mHyphn_mc = null;
			}
		}

		protected override void Layout()
		{
			base.Layout();
		}

		private void AddChildren(bool existTitleId, bool active, long from, long to, bool isLast)
		{
			MovieClip base_mc = AsMovieClip(mAsset_mc, "base_mc");
			// Frame 1 is the active look and frame 2 the grey one.
			base_mc.gotoAndStop(active ? 1 : 2);
			if (existTitleId) {
				// Only with a cup are inactive bars shifted; without one, all bars keep their
				// original y.
				mAsset_mc.y = active ? mAsset_mc.y : mAsset_mc.y + 10f;
			}

			mNumbers_mc = new DisplayObjectContainer();
			mFrom_mc = BitmapFontDisplayFactory.Create(NumberStyle.WHITE100i, from.ToString(), 0.9f);
			mNumbers_mc.addChild(mFrom_mc);
			mHyphn_mc = BitmapFontDisplayFactory.Create(NumberStyle.WHITE100i, "-", 1f);
			mNumbers_mc.addChild(mHyphn_mc);
			// The pieces sit in a row with a 10 gap: the hyphen after the lower bound, the upper
			// bound after the hyphen.
			mHyphn_mc.x = mFrom_mc.width + 10;
			// The last bar gets no upper number, so it renders only "from -".
			if (!isLast) {
				mTo_mc = BitmapFontDisplayFactory.Create(NumberStyle.WHITE100i, to.ToString(), 0.9f);
				mNumbers_mc.addChild(mTo_mc);
				mTo_mc.x = mHyphn_mc.width + mHyphn_mc.x + 10;
			}
			// Scaling to 0.52 happens before the width check, so the cap compares the displayed
			// width.
			Scale(mNumbers_mc, 0.52f);

			mAsset_mc.addChild(mNumbers_mc);

			int numbersMarginWidthLeft = 50;
			int numbersMarginWidthRight = 115;
			// The numbers may use the base width minus 165 units of margins; anything wider is
			// shrunk uniformly.
			float maxNumbersWidth = base_mc.width - numbersMarginWidthLeft - numbersMarginWidthRight;
			if (mNumbers_mc.width > maxNumbersWidth) {
				mNumbers_mc.width = maxNumbersWidth;
				mNumbers_mc.scaleY = mNumbers_mc.scaleX;
			}
			mNumbers_mc.alpha = active ? 1f : 0.5f;
			// The right edge of the numbers sits 115 units left of the asset's origin. The y value
			// centres them in a 70-high band offset by 19.
			mNumbers_mc.x = -mNumbers_mc.width - numbersMarginWidthRight;
			mNumbers_mc.y = (70f - mNumbers_mc.height) * 0.5f + 19f;
		}
	}
}
