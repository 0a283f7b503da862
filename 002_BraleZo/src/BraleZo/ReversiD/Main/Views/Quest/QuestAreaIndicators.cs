/*
 * Shows left and right arrow buttons for moving between quest areas. It reports a press to the
 * owner as true for left and false for right. Both arrows start hidden, and the owner decides
 * which to show through Update. Layout scales both arrows and mirrors the right one across the
 * stage width.
 */
using System;
using pumpkin.display;
using BraleZo.ReversiD.UIControls;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;

namespace BraleZo.ReversiD.Main.Views.Quest {

    public class QuestAreaIndicators : AppDisplayObjectContainer {
        private MovieClip mLeft_btn;
        private MovieClip mRight_btn;
        private UIButton mLeftButton;
        private UIButton mRightButton;

        private Action<bool> mSelectCallback;

        public QuestAreaIndicators(MovieClip asset, Action<bool> selectCallback) : base(asset) {
            mSelectCallback = selectCallback;
            AddChildren ();
            Layout ();
            // The arrows are hidden after Layout has positioned them. They stay hidden until
            // Update says which directions are available.
            mLeft_btn.visible = false;
            mRight_btn.visible = false;
        }

        #region Overrides

        public override void Destroy () {
            mSelectCallback = null;
            mLeftButton.Destroy ();
            mRightButton.Destroy ();
            base.Destroy ();
        }

        public void Update(bool enabledLeft, bool enabledRight) {
            mLeft_btn.visible = enabledLeft;
            mRight_btn.visible = enabledRight;
        }

        protected override void Layout () {
            base.Layout ();

            Scale (mLeft_btn, LayoutUtils.SCALE_X);
            Scale (mRight_btn, LayoutUtils.SCALE_X);
            mLeft_btn.x *= LayoutUtils.SCALE_X;
            // The right arrow sits as far from the right edge as the left arrow, after scaling,
            // sits from the left edge.
            mRight_btn.x = LayoutUtils.STAGE_W - mLeft_btn.x;
        }

        #endregion

        private void AddChildren() {
            mLeft_btn = AsMovieClip (mAsset_mc, "left_btn");
            mRight_btn = AsMovieClip (mAsset_mc, "right_btn");

            mLeftButton = new UIButton (mLeft_btn, (sender) => {
                Select(true);
            });
            mRightButton = new UIButton (mRight_btn, (sender) => {
                Select(false);
            });
        }

        private void Select(bool isLeft) {
            // Destroy sets the callback to null, so a click arriving after that does nothing.
            if (mSelectCallback != null) {
                mSelectCallback(isLeft);
            }
        }
    }
}
