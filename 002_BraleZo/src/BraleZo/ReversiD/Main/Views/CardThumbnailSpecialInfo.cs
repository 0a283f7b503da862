/*
 * Shows a card's special-info labels one at a time, fading and sliding in step with the shared
 * CardThumbnailAnimationSync state. Update adds the ENTER_FRAME handler while the info has
 * specials, and removes it along with the label otherwise. Each frame, OnUpdate copies the shared
 * alpha and computes the label's y offset. When the shared Count moves on, OnUpdate rebuilds the
 * label for the type at Count modulo TypeCount.
 */
using pumpkin.display;
using pumpkin.events;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;
using BraleZo.ReversiD.Assets;
using UnityEngine;

namespace BraleZo.ReversiD.Main.Views
{


    public class CardThumbnailSpecialInfo : AppDisplayObjectContainer
    {
        private CardSpecialInfo mInfo;
        private pumpkin.display.MovieClip mInfo_mc;
        private int mCurrentTypeIndex;
        /// <summary>
        /// +1 for positive types and -1 otherwise; flips which side the label slides in from.
        /// </summary>
        private int mDirection = 1;

        public CardThumbnailSpecialInfo()
        {
        }

        public override void Destroy()
        {
            this.removeEventListener(CEvent.ENTER_FRAME, OnUpdate);
            this.RemoveInfo();
            base.Destroy();
        }
        
        public void Update(CardSpecialInfo info)
        {
            // Passing the same reference again changes nothing.
            if (this.mInfo == info)
            {
                return;
            }

            this.mInfo = info;

            if (this.mInfo != null && this.mInfo.HasSpecial)
            {
                this.addEventListener(CEvent.ENTER_FRAME, OnUpdate);
                AddInfo();
            }
            else
            {
                this.removeEventListener(CEvent.ENTER_FRAME, OnUpdate);
                RemoveInfo();
            }
        }
        
        private void AddInfo()
        {
            RemoveInfo();

            CardSpecialInfo.CardSpecialInfoType type = this.mInfo.Types[this.mCurrentTypeIndex];
            if (type == CardSpecialInfo.CardSpecialInfoType.UNKNOWN)
            {
                return;
            }

            // The enum name doubles as the linkage id of the clip in MAIN_PIECE; UNKNOWN gets no
            // clip.
            string linkageId = type.ToString();
            this.mDirection = (!this.mInfo.IsPositiveType(type)) ? -1 : 1;

            this.mInfo_mc = LinkageSWF.CreateMovieClip(LinkageSWF.MAIN_PIECE, linkageId);
            this.mInfo_mc.mouseEnabled = false;
            // Starts invisible; OnUpdate sets the real alpha on the next frame.
            this.mInfo_mc.alpha = 0;
            this.addChild(this.mInfo_mc);
        }

        private void OnUpdate(pumpkin.events.CEvent e)
        {
            if (this.mInfo_mc != null)
            {
                this.mInfo_mc.alpha = CardThumbnailAnimationSync.CurrentAlpha;
                // Lerps from 25·direction·fadeDirection at alpha 0 to 0 at alpha 1. Example: a
                // negative type with fade direction 1 starts at y −25 and settles at 0.
                this.mInfo_mc.y = Mathf.Lerp(25 * this.mDirection * CardThumbnailAnimationSync.CurrentFadeDirection, 0, this.mInfo_mc.alpha);
            }

            // Example: Count 5 with 2 types gives index 1; the label is rebuilt only when this
            // index changes.
            int typeIndex = CardThumbnailAnimationSync.Count % this.mInfo.TypeCount;
            if (this.mCurrentTypeIndex != typeIndex)
            {
                this.mCurrentTypeIndex = typeIndex;
                AddInfo();
            }
        }

        private void RemoveInfo()
        {
            if (this.mInfo_mc != null)
            {
                this.removeChild(this.mInfo_mc);
                this.mInfo_mc = null;
            }
        }
    }
}
