/*
 * Holds an image clip for a banner identified by a URL string, optionally over a solid colored
 * base rectangle. The image clip starts empty, and a loading indicator can be shown meanwhile.
 * SetMaterial later draws the texture, stretches it to the base if there is one, calls FadeIn on
 * the banner and removes the indicator. SetUpButton makes the banner a button whose callback
 * receives the banner itself.
 */
using System;
using UnityEngine;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.UIControls;
using pumpkin.display;
using pumpkin.events;

namespace BraleZo.ReversiD.Views
{
    public class Banner : AppDisplayObjectContainer
	{
		protected UIButton				mButton = null;
		protected ActivityIndicator		mIndicator_mc = null;

        public string BannerURL
        {
            get;
            private set;
        }

        /// <summary>
        /// Duration passed to FadeIn when a material is set; it defaults to 0.2 without a base and
        /// 0 with one.
        /// </summary>
        private float mFadeTime;
		private MovieClip mImage_mc;
		private MovieClip mBase_mc;

		public Banner(string bannerURL, float fadeTime = 0.2f) : base()
		{
			this.BannerURL			= bannerURL;
			this.mFadeTime			= fadeTime;

			mImage_mc				= new MovieClip();
			addChild(mImage_mc);
		}

		public Banner(string bannerURL, float sizeW, float sizeH, Color baseColor, float fadeTime = 0f) : base() {
			this.BannerURL			= bannerURL;
			this.mFadeTime			= fadeTime;

			// baseを表示する
			mBase_mc = LinkageSWF.CreateMovieClip(LinkageSWF.EMBED_ASSETS, "WhiteRectangle");
			mBase_mc.colorTransform = baseColor;
			addChild(mBase_mc);
			mBase_mc.width = sizeW;
			mBase_mc.height = sizeH;

			mImage_mc = new MovieClip();
			addChild(mImage_mc);
		}

		public override void Destroy()
		{
			SetMaterial(null);
			RemoveIndicator();
			base.Destroy();

			
		}

		public ActivityIndicator ShowIndicator() {
			if(mIndicator_mc != null) {
				return mIndicator_mc;
			}
			// Without a base the indicator goes at the origin; with one it is centered, so a
			// 300x100 base puts it at (150, 50).
			if(mBase_mc == null) {
				AddIndicator(0, 0);
			} else {
				AddIndicator(mBase_mc.width * 0.5f, mBase_mc.height * 0.5f);
			}
			return mIndicator_mc;
		}

		public ActivityIndicator ShowIndicator(float x, float y) {
			if(mIndicator_mc != null) {
				return mIndicator_mc;
			}
			AddIndicator(x, y);
			return mIndicator_mc;
		}

		public void SetUpButton(Action<Banner> selectedCallback) {
			// Only the first call creates a button, and later callbacks are ignored.
			if(mButton != null) {
				return;
			}

			// The wrapper hands the callback this banner rather than the button's sender argument.
			mButton = new UIButton(this, sender => {
				selectedCallback(this);
			});
		}

		public UIButton Button
		{
			get	{ return mButton; }
		}

		public bool	Enabled {
			// Reads false and ignores writes until SetUpButton has created a button.
			get { return mButton != null ? mButton.Enabled : false; }
			set {
				if(mButton == null) {
					return;
				}
				mButton.Enabled = value;
			}
		}

		public void SetMaterial(Material material) {

			mImage_mc.graphics.clear();

			// A null material leaves the image empty, which is how Destroy clears it.
			if(material == null) {
				return;
			}
            Rect uvRect = new Rect(0, 0, material.mainTexture.width, material.mainTexture.height);
            mImage_mc.graphics.drawRectUV(material, new Rect(0, 0, 1, 1), uvRect);
			if(mButton != null) {
				Enabled = mButton.Enabled;
			}
			// With a base, the image is stretched to exactly the base's size.
			if(mBase_mc != null) {
				mImage_mc.width = mBase_mc.width;
				mImage_mc.height = mBase_mc.height;
			}

			FadeIn(this, mFadeTime, 0f, true);
			RemoveIndicator();
		}

		public void SetImageSize(float w, float h) {
			if(mImage_mc != null) {
				mImage_mc.width = w;
				mImage_mc.height = h;
			}
		}

        protected void RemoveIndicator() {
            if (mIndicator_mc != null)
            {
                mIndicator_mc.Destroy();
                removeChild(mIndicator_mc);
                mIndicator_mc = null;
            }
        }

        protected void AddIndicator(float x, float y) {
            RemoveIndicator();

            mIndicator_mc = new ActivityIndicator(ActivityIndicatorStyle.LOADING);
			addChild(mIndicator_mc);
			mIndicator_mc.x = x;
			mIndicator_mc.y = y;
			mIndicator_mc.StartAnimation();
		}
	}
}
