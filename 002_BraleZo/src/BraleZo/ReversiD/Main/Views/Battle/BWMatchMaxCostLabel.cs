/*
 * Draws the max-cost label for a team panel: a cost icon at 80 percent size with a text that
 * formats the cost value. A cost of zero or less builds nothing.
 */
using System;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;
using pumpkin.display;
using pumpkin.tweener;

namespace BraleZo.ReversiD.Main.Views.Battle
{
    //-------------------------------------------------------------------------
    // BWMatchMaxCostLabel
    //-------------------------------------------------------------------------
    public class BWMatchMaxCostLabel : BWMatchLabel
    {
        private int mMaxCost;

        private DisplayObject mIcon_mc;

        public BWMatchMaxCostLabel(int maxCost, BWMatchTeam team) : base(team) {
            mMaxCost = maxCost;
            // A nonpositive cost skips `AddChildren`, so `mIcon_mc` stays null and `Destroy` skips
            // the icon removal.
            if (mMaxCost <= 0) {
                return;
            }
            AddChildren();
        }

        public override void Destroy() {
            RemoveIcon();
            base.Destroy();
        }

        private void AddChildren() {
            AddAsset(null);
            AddIcon();
            AddName();
        }

        private void AddIcon() {
            // The icon clip is chosen by the cost value from the icon factory.
            mIcon_mc = SelectMenuIconFactory.CostBy(mMaxCost);
            mIcon_mc.scaleX = mIcon_mc.scaleY = 0.8f;
            mAsset_mc.addChild(mIcon_mc);
        }

        private void AddName() {
            // The text starts 67 px right of the icon's origin, which is a slightly different spot
            // from the friend label's 65 and 8.
            mName_txt = CreateNameLabel(67, 7, 330);
            mName_txt.text = String.Format("最大コスト{0}", mMaxCost);
            mAsset_mc.addChild(mName_txt);
        }

        /// <summary>
        /// Detaches the icon from `mAsset_mc` and clears the field, so a second call does nothing.
        /// </summary>
        private void RemoveIcon() {
            if (mIcon_mc != null) {
                mAsset_mc.removeChild(mIcon_mc);
                mIcon_mc = null;
            }
        }
    }
}
