/*
 * Builds the purchase screen's bottom footer from the "PurchaseViewFooter" clip. It wires a close
 * button and two detail buttons to the caller's callbacks. When the age-range model requires a
 * monthly limit display, it also adds a text line with the limit's end date and the remaining
 * usable amount. The constructor adds children before Layout, because Layout positions the asset
 * they are attached to. Update only refreshes that text, and Destroy releases the three buttons
 * before the base container.
 */
using System;
using pumpkin.display;
using pumpkin.text;
using pumpkin.swf;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Views;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.UIControls;
using BraleZo.ReversiD.Main.Models;

namespace BraleZo.ReversiD.Main.Views
{
    public class PurchaseViewFooter : AppDisplayObjectContainer
    {
        /// <summary>
        /// Footer heights in unscaled asset units; their difference, 423 − 365 = 58, is the offset
        /// Layout gives base_mc when no limit text is shown.
        /// </summary>
        public const float PSD_LIMITED_FOOTER_HEIGHT = 423;
        public const float PSD_UNLIMITED_FOOTER_HEIGHT = 365;

        Action<int> mDetailButtonCallback;
        Action mCloseCallback;
        ImmutablePurchaseAgeRangeModel mAgeRange;

        UIShiftDownButton mLawButton_1;
        UIShiftDownButton mLawButton_2;
        UIShiftDownButton mCloseButton;

        UnityTTFBitmapTextField mLimited_txt;

        public PurchaseViewFooter (ImmutablePurchaseAgeRangeModel ageRange, Action<int> detailButtonCallback, Action closeCallback)
        {
            mAgeRange = ageRange;
            mCloseCallback = closeCallback;
            mDetailButtonCallback = detailButtonCallback;
            AddChildren ();
            Layout ();
        }

        public float ActualHeight {
            get {
                // Scaled by the asset's scaleY after FitToStageWidth; e.g. with scaleY 0.5 a
                // limited footer reports 211.5 and an unlimited one 182.5.
                float h = mAgeRange.MonthlyAmountLimitDisplayRequired ? PSD_LIMITED_FOOTER_HEIGHT : PSD_UNLIMITED_FOOTER_HEIGHT;
                return h * mAsset_mc.scaleY;
            }
        }

        public float ShadowHeight {
            get {
                return 32 * mAsset_mc.scaleX;
            }
        }

        public override void Destroy ()
        {
            mLawButton_1.Destroy ();
            mLawButton_2.Destroy ();
            mCloseButton.Destroy ();
            base.Destroy ();
        }

        public void Update ()
        {
            if (mAgeRange == null) {
                return;
            }

            if (mAgeRange.MonthlyAmountLimitDisplayRequired) {
                SetLimitedText ();
            }
        }

        protected override void Layout ()
        {
            base.Layout ();
            LayoutUtils.FitToStageWidth (mAsset_mc);
            mAsset_mc.y = LayoutUtils.STAGE_H - mAsset_mc.height;
            // Without the limit text, the base is pushed down by the 58-unit gap between the two
            // PSD heights.
            if (!mAgeRange.MonthlyAmountLimitDisplayRequired) {
                var base_mc = AsMovieClip (mAsset_mc, "base_mc");
                base_mc.y = 58;
            }
        }

        void AddChildren ()
        {
            AddAsset (LinkageSWF.CreateMovieClip (LinkageSWF.PURCHASE, "PurchaseViewFooter"));

            AddButtons ();
            AddLimitText ();
        }

        void AddButtons ()
        {
            var btn_mc = AsMovieClip (mAsset_mc, "close_btn");
            mCloseButton = new UIShiftDownButton (btn_mc, (sender) => {
                mCloseCallback ();
            });
            // Only the close button gets SeClickEnabled, set to "sfx_sys004".
            mCloseButton.SeClickEnabled = "sfx_sys004";

            var btn_mc_1 = AsMovieClip (mAsset_mc, "detail_1_btn");
            mLawButton_1 = new UIShiftDownButton (btn_mc_1, (sender) => {
                // Detail buttons report their index: 0 for detail_1_btn and 1 for detail_2_btn.
                mDetailButtonCallback (0);
            });

            var btn_mc_2 = AsMovieClip (mAsset_mc, "detail_2_btn");
            mLawButton_2 = new UIShiftDownButton (btn_mc_2, (sender) => {
                mDetailButtonCallback (1);
            });
        }

        void AddLimitText ()
        {
            // The field is created only here, so mLimited_txt stays null when the model did not
            // require the display at construction.
            if (mAgeRange.MonthlyAmountLimitDisplayRequired) {
                TextFormat format = ReversidText.CreateFormat (ReversidText.FONT_MINCYO, 
                    ReversidText.COLOR_GOLD, 38, TextFieldAlign.CENTER, wordWrap: false, lineHeight: 12 / 10f);
                mLimited_txt = ReversidText.CreateField (format);
                mAsset_mc.addChild (mLimited_txt);
                // At x 50 with width 920, the centered, non-wrapping text spans asset x 50 to 970.
                mLimited_txt.width = 920;
                mLimited_txt.x = 50;
                mLimited_txt.y = 30;

                SetLimitedText ();
            }
        }

        void SetLimitedText ()
        {
            // Guards Update calls on a footer that was built without the limit text.
            if (mLimited_txt == null) {
                return;
            }

            string yyyymmdd = DateTimeUtils.FormatFromUnixTime(mAgeRange.ToTime, true, "yyyy/MM/dd");
            mLimited_txt.text = yyyymmdd + "までの残りご利用可能額 " + mAgeRange.UsableAmount + "円";
            // The second range starts at index 10, right after the 10-character yyyy/MM/dd date,
            // so the date and the following label get different colors.
            mLimited_txt.addCharColor (0, 9, ColorUtils.HexToColor (0xCA8455));
            mLimited_txt.addCharColor (10, 20, ColorUtils.HexToColor (0xE4CFA0));
        }
    }
}
