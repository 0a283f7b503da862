/*
 * Shows a "now/required" count in one of two bitmap number styles: red when short, black
 * otherwise. Only the visible display gets the new string; the hidden one keeps its old text.
 */
using pumpkin.display;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Views;
using UnityEngine;

namespace BraleZo.ReversiD.Main.Views
{
    public class EvolutionNeedItemRequiredCount : AppDisplayObjectContainer
    {
        private BitmapFontDisplay mBlack_mc;
        private BitmapFontDisplay mRed_mc;

        public EvolutionNeedItemRequiredCount()
        {
            AddChildren();
            Layout();
        }

        public override void Destroy()
        {
            RemoveNumbers();
            base.Destroy();
        }

        public void Update(int now, int required)
        {
            // Short means strictly fewer than required; equal counts show black.
            bool isShort = now < required;
            this.mBlack_mc.visible = !isShort;
            this.mRed_mc.visible = isShort;

            // Pads each side to at least two digits: 3 and 10 give "03/10". Longer numbers are not
            // cut, so 120 stays "120".
            string str = now.ToString().PadLeft(2, '0') + "/" + required.ToString().PadLeft(2, '0');
            if (isShort)
            {
                this.mRed_mc.String = str;
            }
            else
            {
                this.mBlack_mc.String = str;
            }
        }

        private void AddChildren()
        {
            AddAsset(null);
            AddNumbers();
        }

        private void AddNumbers()
        {
            this.mBlack_mc = BitmapFontDisplay.Create(LinkageSWF.MAIN_NUMBERS, NumberStyle.GOLD_PLATE_BLACK54, Align.CENTER);
            this.mAsset_mc.addChild(this.mBlack_mc);

            this.mRed_mc = BitmapFontDisplay.Create(LinkageSWF.MAIN_NUMBERS, NumberStyle.GOLD_PLATE_RED54, Align.CENTER);
            this.mAsset_mc.addChild(this.mRed_mc);
        }

        private void RemoveNumbers()
        {
            if (this.mBlack_mc != null)
            {
                this.mBlack_mc.Destroy();
            }
            if (this.mRed_mc != null)
            {
                this.mRed_mc.Destroy();
            }
        }
    }
}
