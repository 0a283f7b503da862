/*
 * Shows a card-possession icon with two current/max value views stacked beside it: normal at y 0
 * and reinforce at y 45. After each update, UpdateLayout right-aligns both views to a shared
 * column that starts 10 px past the icon. Destroy removes both value views through null-guarded
 * helpers.
 */
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Caches;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Views;
using pumpkin.display;
using pumpkin.events;
using pumpkin.text;
using UnityEngine;

namespace BraleZo.ReversiD.Main.Views
{
    public class CardPossessionView : AppDisplayObjectContainer
    {
        private CurrentStatusValueView mNormal_mc;
        private CurrentStatusValueView mReinforce_mc;
        private MovieClip mIcon_mc;

        public CardPossessionView()
        {
            AddChildren();
        }

        public override void Destroy()
        {
            RemoveNormal();
            RemoveReinforce();
            base.Destroy();
        }

        /// <summary>
        /// Layout runs after both values change because the views' widths depend on the digits
        /// shown.
        /// </summary>
        public void Update(int currentNormal, int currentReinfoce, int max)
        {
            mNormal_mc.Update(currentNormal, max);
            mReinforce_mc.Update(currentReinfoce, max);
            UpdateLayout();
        }

        public void UpdateLayout()
        {
            // With an icon 50 wide, iconW is 60. With views 120 and 90 wide, viewW is 120, so
            // normal sits at 60 and reinforce at 90, and both end at 180.
            var iconW = mIcon_mc.width + 10;
            var viewW = Mathf.Max(mNormal_mc.width, mReinforce_mc.width);
            mNormal_mc.x = iconW + (viewW - mNormal_mc.width);
            mReinforce_mc.x = iconW + (viewW - mReinforce_mc.width);
        }

        protected void AddIcon()
        {
            mIcon_mc = LinkageSWF.CreateMovieClip(LinkageSWF.COMMON_ICON, "CardPossesion");
            mAsset_mc.addChild(mIcon_mc);
        }

        private void AddChildren()
        {
            // The icon and both value views are added under the asset created here, so AddAsset
            // must run first.
            AddAsset(null);
            AddIcon();
            AddTexts();
        }

        private void AddTexts()
        {
            AddNormal();
            AddReinforce();
        }

        private void AddNormal()
        {
            mNormal_mc = new CurrentStatusValueView(42, Align.LEFT, NumberStyle.BEIGE100);
            mAsset_mc.addChild(mNormal_mc);
            mNormal_mc.y = 0;
        }
        private void AddReinforce()
        {
            mReinforce_mc = new CurrentStatusValueView(42, Align.LEFT, NumberStyle.BEIGE100);
            mAsset_mc.addChild(mReinforce_mc);
            mReinforce_mc.y = 45;
        }

        private void RemoveNormal()
        {
            // The null guard makes repeated removal harmless.
            if (mNormal_mc == null)
            {
                return;
            }
            mNormal_mc.Destroy();
            mAsset_mc.removeChild(mNormal_mc);
            mNormal_mc = null;
        }

        private void RemoveReinforce()
        {
            if (mReinforce_mc == null)
            {
                return;
            }
            mReinforce_mc.Destroy();
            mAsset_mc.removeChild(mReinforce_mc);
            mReinforce_mc = null;
        }

    }
}
