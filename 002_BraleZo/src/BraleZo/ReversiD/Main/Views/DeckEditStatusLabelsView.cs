/*
 * Shows deck totals for HP, attack and cost as right-aligned bitmap number labels. A separate red
 * label takes over the cost number when the total is above the maximum. The maximum is kept from
 * the last Update, so ClearAll can zero the totals without being given it again.
 */
using System;
using pumpkin.events;
using pumpkin.display;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Views;
using BraleZo.ReversiD.Assets;

namespace BraleZo.ReversiD.Main.Views
{
    public class DeckEditStatusLabelsView : AppDisplayObjectContainer
    {
        public DeckEditStatusLabelsView()
        {
            AddChildren();
            Layout();
        }

        public override void Destroy()
        {
            base.Destroy();
        }

        public void ClearAll()
        {
            Update(0, 0, 0, mMaxCost);
        }

        public void Update(int totalHP, int totalCost, int totalAtk, int maxCost)
        {
            mMaxCost = maxCost;

            mTotalHP_txt.String = totalHP + string.Empty;
            mTotalAtk_txt.String = totalAtk + string.Empty;

            mOverCost_txt.visible = totalCost > mMaxCost;

            // When over the maximum, the cost splits in two: total 52 and max 50 give a cream
            // "/50" and a red "52", whose right edge is set 5 units left of the cream label's left
            // edge. A cost equal to the maximum stays in one cream label, such as "50/50".
            if(mOverCost_txt.visible)
            {
                mTotalCost_txt.String = "/" + mMaxCost;
                mOverCost_txt.String = totalCost + string.Empty;
                mOverCost_txt.x = mTotalCost_txt.x - mTotalCost_txt.width - 5;
            }
            else
            {
                mTotalCost_txt.String = totalCost + "/" + mMaxCost;
            }
        }

        private void AddChildren()
        {
            AddAsset(null);

            mTotalHP_txt  = AddLabel(333, NumberStyle.CREAM100);
            mTotalAtk_txt = AddLabel(656, NumberStyle.CREAM100);
            mTotalCost_txt = AddLabel(978, NumberStyle.CREAM100);
            mOverCost_txt = AddLabel(978, NumberStyle.RED100);
        }

        private BitmapFontDisplay AddLabel(float toX, NumberStyle style=NumberStyle.CREAM100)
        {
            BitmapFontDisplay label = BitmapFontDisplay.Create(LinkageSWF.MAIN_NUMBERS, style, Align.RIGHT, 1);

            label.Size = 44;
            label.x = toX;
            label.y = 25;
            mAsset_mc.addChild(label);

            return label;
        }

        /// <summary>
        /// Zero until the first Update, so a ClearAll before then shows "0/0".
        /// </summary>
        private int mMaxCost;
        private BitmapFontDisplay mTotalHP_txt;
        private BitmapFontDisplay mTotalCost_txt;
        private BitmapFontDisplay mOverCost_txt;
        private BitmapFontDisplay mTotalAtk_txt;
    }
}
