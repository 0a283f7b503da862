/*
 * Shows a card's experience toward the next level: a progress bar, a right-aligned EXP number, and
 * either a "next" or a "max" label. UpdateCard stores the card and sets a static bar. Progress,
 * called afterwards with the card's earlier state, reruns the bar from the old progress when the
 * level did not change. Max display mode shows a full max state with no number.
 */
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.UIControls;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;
using pumpkin.display;
using System;
using UnityEngine;

namespace BraleZo.ReversiD.Main.Views.CardBox
{
    public class CardDetailViewLevelProgress : AppDisplayObjectContainer
    {
        /// <summary>
        /// Set by UpdateCard; Progress reads it, so UpdateCard must be called first.
        /// </summary>
        private ImmutableCardModel mCard;
        private NextLevelProgressBar mBar_mc;
        private BitmapFontDisplay mValue_txt;

        private MovieClip mNextLabel_mc;
        private MovieClip mMaxLabel_mc;

        public CardDetailViewLevelProgress(MovieClip asset) : base(asset)
        {
            AddChildren();
            Layout();
        }
        public override void Destroy()
        {
            base.Destroy();
        }

        public void UpdateCard(ImmutableCardModel card, bool isMaxDisplay)
        {
            mCard = card;
            // Max display mode passes 0 progress, 0 EXP and max level, so the value text is blank
            // and the max label shows on frame 2.
            Update(!isMaxDisplay ? card.EXPProgress : 0f, 
                   !isMaxDisplay ? card.NextLevelEXP : 0, 
                   !isMaxDisplay ? card.IsMaxLevel : true,
                   isMaxDisplay);
        }

        public void Progress(ImmutableCardModel beforeCard)
        {
            if(beforeCard == null) { return; }
            // With the same level, the bar goes from the earlier progress to the current one.
            // After a level change, it gets the current progress with 0 as the second argument,
            // the same form Update uses for a static bar.
            if(mCard.Level == beforeCard.Level)
            {
                mBar_mc.Update(beforeCard.EXPProgress, mCard.EXPProgress);
            }
            else
            {
                mBar_mc.Update(mCard.EXPProgress, 0f);
            }
        }

        private void AddChildren()
        {
            AddLabels();
            AddValue();
            AddProgressBar();
        }

        private void Update(float expProgress, long nextLevelEXP, bool isMaxLevel, bool isMaxMode)
        {
            mBar_mc.Update(expProgress, 0f);
            // Zero or negative EXP gives an empty string rather than "0".
            mValue_txt.String = nextLevelEXP > 0 ? nextLevelEXP.ToString() : string.Empty;
            // Both labels are hidden first so that exactly one is shown after the branch below.
            mNextLabel_mc.visible = mMaxLabel_mc.visible = false;
            if(isMaxLevel)
            {
                mMaxLabel_mc.visible = true;
                mMaxLabel_mc.gotoAndStop(!isMaxMode ? 1 : 2);
            }
            else
            {
                mNextLabel_mc.visible = true;
            }
        }

        private void AddLabels()
        {
            mNextLabel_mc = AsMovieClip(mAsset_mc, "nextLabel_mc");
            mMaxLabel_mc = AsMovieClip(mAsset_mc, "maxLabel_mc");
            mNextLabel_mc.visible = false;
            mMaxLabel_mc.visible = false;
        }

        private void AddValue()
        {
            mValue_txt = AddBitmapText(395f, 8f);
            mValue_txt.Size = 32f;
        }
        
        private void AddProgressBar()
        {
            MovieClip sp = AsMovieClip(mAsset_mc, "bar_mc");
            // The bar wraps the asset's "bar_mc" clip and is then added to mAsset_mc.
            mBar_mc = new NextLevelProgressBar(sp);
            mAsset_mc.addChild(mBar_mc);
        }
        
        /// <summary>
        /// Creates a right-aligned number text in the asset at the given position; its size is left
        /// to the caller.
        /// </summary>
        private BitmapFontDisplay AddBitmapText(float toX, float toY)
        {
            var txt = BitmapFontDisplay.Create(
                LinkageSWF.MAIN_NUMBERS,
                NumberStyle.CREAM100,
                Align.RIGHT);
            mAsset_mc.addChild(txt);
            txt.x = toX;
            txt.y = toY;
            return txt;
        }
    }
}
