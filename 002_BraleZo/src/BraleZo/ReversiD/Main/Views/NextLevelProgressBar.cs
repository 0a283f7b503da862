/*
 * Two overlaid bar clips whose horizontal scale shows percentages toward the next level.
 */
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Views;
using pumpkin.display;
using UnityEngine;

namespace BraleZo.ReversiD.Main.Views
{
    public class NextLevelProgressBar : AppDisplayObjectContainer
    {
        private MovieClip mRed_mc = null;
        private MovieClip mYellow_mc = null;

        public NextLevelProgressBar(MovieClip asset) : base(asset)
        {
            InitReferences();
        }

        public override void Destroy()
        {
            base.Destroy();
        }

        /// <summary>
        /// Both inputs are percentages: 75 becomes a scaleX of 0.75, and 100 fills the bar.
        /// </summary>
        public void Update(float expProgress, float resultProgress)
        {
            mYellow_mc.scaleX = expProgress * 0.01f;
            mRed_mc.scaleX = resultProgress * 0.01f;
        }

        #region "構築"
        private void InitReferences()
        {
            mRed_mc = AsMovieClip(mAsset_mc, "red_mc");
            mYellow_mc = AsMovieClip(mAsset_mc, "yellow_mc");
            //
            mRed_mc.scaleX = 0.0f;
            mYellow_mc.scaleX = 0.0f;
        }
        #endregion
    }
}
