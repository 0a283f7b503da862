/*
 * Places a horizontal border strip, scaled to the stage width, so that it is centred vertically in
 * the content area between the header with nav bar and the tab bar.
 */
using pumpkin.display;
using BraleZo.ReversiD.UIControls;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;

namespace BraleZo.ReversiD.Main.Views.Quest {
    public class QuestAreaBorder : AppDisplayObjectContainer {
        public QuestAreaBorder(MovieClip asset) : base(asset) {
            Layout ();
        }

        #region Overrides

        public override void Destroy () {
            base.Destroy ();
        }

        #endregion

        #region Overrides

        public float ActualHeight {
            get {
                // Design height of 26, scaled by scaleX, which is the scale set in Layout.
                var h = 26;
                return mAsset_mc.scaleX * h;
            }
        }

        protected override void Layout () {
            base.Layout ();

            Scale (mAsset_mc, LayoutUtils.SCALE_X);

            var headerH = LayoutUtils.PROFILE_HEADER_H + LayoutUtils.NAV_BAR_H;
            var tabH = LayoutUtils.TAB_BAR_H;
            var rect = LayoutUtils.CalculateContentRect (headerH, tabH);
            // For example, a content centre at y 500 with scale 1.5 gives a height of 39, so the
            // strip's top is at y 480.5.
            y = rect.center.y - ActualHeight * 0.5f;
        }

        #endregion
    }
}
