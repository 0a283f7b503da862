/*
 * Builds the bottom footer of the purchase screen from a SWF movie clip. It wires the close button
 * and two detail buttons to callbacks given by the owner, and for a limited age range it adds a
 * gold text line with the end date and the remaining usable amount. The constructor adds the
 * children first and then runs Layout, because Layout reads mAsset_mc. The owner can call Update
 * to refresh the amount text, and must call Destroy to release the three buttons.
 */
using System;
using pumpkin.display;
using pumpkin.text;
using pumpkin.swf;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.UIControls;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;

namespace BraleZo.ReversiD.Main.Views.Purchase {
    public class PurchaseViewFooter : AppDisplayObjectContainer {
        /// <summary>
        /// Design heights of the footer art in its two variants. Their difference, 423 - 365 = 58,
        /// is how far Layout moves base_mc down in the unlimited variant.
        /// </summary>
        public const float PSD_LIMITED_FOOTER_HEIGHT = 423;
        public const float PSD_UNLIMITED_FOOTER_HEIGHT = 365;

        private Action<int> mDetailButtonCallback;
        private Action mCloseCallback;
        private ImmutablePurchaseAgeRangeModel mAgeRange;
        private UIShiftDownButton mLawButton_1;
        private UIShiftDownButton mLawButton_2;
        private UIShiftDownButton mCloseButton;
        private UnityTTFBitmapTextField mLimited_txt;

        public PurchaseViewFooter(ImmutablePurchaseAgeRangeModel ageRange, Action<int> detailButtonCallback, Action closeCallback) {
            mAgeRange = ageRange;
            mCloseCallback = closeCallback;
            mDetailButtonCallback = detailButtonCallback;
            AddChildren ();
            Layout ();
        }

        /// <summary>
        /// Scaled height for the current variant, so the owner can see how much of the screen the
        /// footer covers. For example, the limited variant at scaleY 0.75 gives 423 * 0.75 =
        /// 317.25.
        /// </summary>
        public float ActualHeight {
            get {
                var height = mAgeRange.IsLimited ? PSD_LIMITED_FOOTER_HEIGHT : PSD_UNLIMITED_FOOTER_HEIGHT;
                return height * mAsset_mc.scaleY;
            }
        }

        /// <summary>
        /// Fixed 32-unit shadow band, scaled by scaleX, whereas ActualHeight uses scaleY.
        /// </summary>
        public float ShadowHeight {
            get {
                float height = 32;
                return height * mAsset_mc.scaleX;
            }
        }

        #region Overrides

        public override void Destroy () {
            mLawButton_1.Destroy ();
            mLawButton_2.Destroy ();
            mCloseButton.Destroy ();
            base.Destroy ();
        }

        /// <summary>
        /// Rebuilds the date and amount text from mAgeRange, so a changed usable amount shows
        /// without rebuilding the footer. It does nothing when the range is not limited.
        /// </summary>
        public void Update() {
            if (mAgeRange != null && mAgeRange.IsLimited) {
                SetLimitedText ();
            }
        }

        protected override void Layout () {
            base.Layout ();

            // The asset is fitted to the stage width first, because the bottom alignment on the
            // next line uses the scaled height.
            LayoutUtils.FitToStageWidth (mAsset_mc);
            mAsset_mc.y = LayoutUtils.STAGE_H - mAsset_mc.height;

            // The unlimited art has no text line, so base_mc drops 58 units, the gap between the
            // two design heights.
            if (!mAgeRange.IsLimited) {
                MovieClip base_mc = AsMovieClip (mAsset_mc, "base_mc");
                base_mc.y = 58;
            }
        }

        #endregion

        #region Add Remove

        private void AddChildren() {
            AddAsset (LinkageSWF.CreateMovieClip (LinkageSWF.PURCHASE, "PurchaseViewFooter"));
            AddButtons ();
            AddLimitText ();
        }

        private void AddButtons() {
            var close_btn_movie = AsMovieClip(mAsset_mc, "close_btn");
            mCloseButton = new UIShiftDownButton (close_btn_movie, (sender) => {
                // The detail buttons pass index 0 or 1 to the same callback, so the owner tells
                // them apart by that number.
                mCloseCallback();
            });
            mCloseButton.SeClickEnabled = "sfx_sys004";

            var detail_1_btn_movie = AsMovieClip(mAsset_mc, "detail_1_btn");
            mLawButton_1 = new UIShiftDownButton (detail_1_btn_movie, (sender) => {
                mDetailButtonCallback(0);
            });

            var detail_2_btn_movie = AsMovieClip(mAsset_mc, "detail_2_btn");
            mLawButton_2 = new UIShiftDownButton (detail_2_btn_movie, (sender) => {
                mDetailButtonCallback(1);
            });
        }

        private void AddLimitText() {
            // The text field is only created in the limited case, so mLimited_txt stays null
            // otherwise and SetLimitedText returns early.
            if (mAgeRange.IsLimited) {
                var format = ReversidText.CreateFormat(ReversidText.FONT_MINCYO, ReversidText.COLOR_GOLD, 38, TextFieldAlign.CENTER, false, 1.2f);
                mLimited_txt = ReversidText.CreateField(format);
                mAsset_mc.addChild(mLimited_txt);
                mLimited_txt.width = 920;
                mLimited_txt.x = 50;
                mLimited_txt.y = 30;
                SetLimitedText ();
            }
        }

        private void SetLimitedText () {
            if (mLimited_txt == null) {
                return;
            }

            // The yyyy/MM/dd format gives a ten-character date at the start of the string. The
            // first addCharColor range below begins at that position.
            var date = DateTimeUtils.FormatFromUnixTime (mAgeRange.ToTime, true, "yyyy/MM/dd");
            mLimited_txt.text = date + "までの残りご利用可能額 " + mAgeRange.UsableAmount + "円";
            mLimited_txt.addCharColor(0, 9, ColorUtils.HexToColor(0xca8455));
            mLimited_txt.addCharColor(10, 20, ColorUtils.HexToColor(0xe4cfa0));
        }

        #endregion
    }
}
