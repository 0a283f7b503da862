/*
 * A full-width close bar pinned to the bottom left of the stage, with an optional back button on
 * its left edge. Setting Backable shrinks the close part by the back button's width and slides the
 * back button in. Setting it false widens the close part again and slides the back button out.
 * Both buttons forward to their callbacks, and a null callback does nothing.
 */
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.UIControls;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;
using pumpkin.display;
using System;
using UnityEngine;

namespace BraleZo.ReversiD.Main.Views
{
    public class ModalCloseButton : AppDisplayObjectContainer {
        private bool mBackable;
        private MovieClip mBase_mc;
        private MovieClip mText_mc;
        private MovieClip mBack_mc;
        private UIShiftDownButton mButton;
        private UIShiftDownButton mBack_btn;
        
        /// <summary>
        /// backCallback is optional; the back button starts disabled until Backable is set to true.
        /// </summary>
        public ModalCloseButton(System.Action callback, System.Action backCallback = null) {
            AddChildren(callback, backCallback);
            Layout();
        }

        public override void Destroy() {
            if (mButton != null) {
                mButton.Destroy();
                mButton = null;
            }
            if (mBack_btn != null) {
                mBack_btn.Destroy();
                mBack_btn = null;
            }
            base.Destroy();
        }

        /// <summary>
        /// Setting the same value again is ignored. For example, a base width of 600 and a back
        /// width of 100 give a width of 500 and a scale of about 0.83, and the text moves to base.x
        /// - 250. The back button is shown and enabled only while backable, and it slides between x
        /// = -100 and x = 0.
        /// </summary>
        public bool Backable {
            get {
                return mBackable;
            }
            set {
                if (mBackable == value) {
                    return;
                }
                mBackable = value;
                //
                float duration = 0.1f;
                float width = mBase_mc.srcWidth - (mBackable ? mBack_mc.srcWidth : 0);
                float scale = width / mBase_mc.srcWidth;
                ScaleXTo(mBase_mc, scale, duration, 0, true, "easeOutExpo");
                float destX = mBase_mc.x - width / 2;
                MoveTo(mText_mc, destX, mText_mc.y, duration, 0.0f, true, "easeOutExpo");
                mBack_mc.visible = mBack_btn.Enabled = mBackable;
                float x = mBackable ? 0 : -mBack_mc.srcWidth;
                MoveTo(mBack_mc, x, 0, duration, 0.0f, true, "easeOutExpo");
            }
        }

        /// <summary>
        /// Fits to the stage width and pins to the bottom left before the base Layout runs.
        /// </summary>
        protected override void Layout() {
            LayoutUtils.FitToStageWidth(mAsset_mc);
            LayoutUtils.BottomLeft(this, 0, 0);
            //
            base.Layout();
        }

        private void AddChildren(System.Action callback, System.Action backCallback) {
            AddAsset(LinkageSWF.CreateMovieClip(LinkageSWF.MAIN_ASSETS, "ModalCloseButtonBackable"));
            //
            MovieClip parentClip = AsMovieClip(mAsset_mc, "close_btn");
            mButton = new UIShiftDownButton(parentClip, delegate (UIButton sender) {
                if (callback != null) {
                    callback();
                }
            });
            mBase_mc = AsMovieClip(parentClip, "base_mc");
            mText_mc = AsMovieClip(parentClip, "text_mc");
            mBack_mc = AsMovieClip(mAsset_mc, "back_btn");
            mBack_btn = new UIShiftDownButton(mBack_mc, delegate (UIButton sender) {
                if (backCallback != null) {
                    backCallback();
                }
            });
            //
            mBack_btn.DisabledColor = Color.white;
            mBack_btn.Enabled = false;
        }
    }
}
