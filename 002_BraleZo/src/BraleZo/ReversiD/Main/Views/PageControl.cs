/*
 * A row of page dots with one highlighted; the selected index is clamped to the page range.
 */
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.UIControls;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;
using pumpkin.display;
using System.Collections.Generic;
using UnityEngine;

namespace BraleZo.ReversiD.Main.Views
{
    public class PageControl : AppDisplayObjectContainer {
        private int mIndex;
        private int mTotal;
        private List<MovieClip> mIndicators;

        public PageControl(int total) {
            mTotal = total;
            //
            AddChildren();
            Layout();
            //
            SelectedIndex = 0;
        }

        /// <summary>
        /// Clamps out-of-range values. With 5 pages, 7 becomes 4 and -1 becomes 0. The selected dot
        /// goes to frame 2 and every other dot to frame 1. With 0 pages the index ends up as -1 and
        /// there are no dots to update.
        /// </summary>
        public int SelectedIndex {
            get {
                return mIndex;
            }
            set {
                mIndex = value;
                if (value < 0) {
                    mIndex = 0;
                }
                else if (value >= mTotal) {
                    mIndex = mTotal - 1;
                }
                else {
                    mIndex = value;
                }
                int i = 0;
                foreach (MovieClip indicator in mIndicators) {
                    indicator.gotoAndStop(i != mIndex ? 1 : 2);
                    ++i;
                }
            }
        }

        private void AddChildren() {
            AddAsset(null);
            mIndicators = new List<MovieClip>();
            float diff = 0;
            MovieClip indicator = null;
            // Dots are spaced 30 px apart starting at x = 0, and each is stopped so it stays on
            // its frame until SelectedIndex sets one.
            for (int i = 0; i < mTotal; i++) {
                indicator = LinkageSWF.CreateMovieClip(LinkageSWF.EMBED_ASSETS, "PageControlIndicator");
                mAsset_mc.addChild(indicator);
                mIndicators.Add(indicator);
                indicator.x = 30 * i + diff;
                indicator.stop();
            }
        }
    }
}
