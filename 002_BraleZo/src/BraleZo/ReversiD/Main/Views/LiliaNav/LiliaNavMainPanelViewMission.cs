/*
 * Drives one mission entry of the main panel through a three-frame clip and a completion badge.
 * Frame 1 is uncompleted, frame 2 highlighted and frame 3 completed; the badge clip is created on
 * first need and reused afterwards. StartCompleteAnimation stores a callback, jumps to the
 * completed frame, then fades and scales the badge in, and invokes the callback once when the
 * scale tween completes.
 */
using pumpkin.display;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main.Helpers;
using pumpkin.tweener;
using System;
using UnityEngine;
using BraleZo.ReversiD.Views;
using BraleZo.ReversiD.UIControls;
using BraleZo.ReversiD.Logger;

namespace BraleZo.ReversiD.Main.Views.LiliaNav
{
    public class LiliaNavMainPanelViewMission : AppDisplayObjectContainer
    {
        public LiliaStatusBit StatusBit {get; private set;}

        /// <summary>
        /// Set by StartCompleteAnimation and cleared after a single call or on Destroy, so it never
        /// fires twice.
        /// </summary>
        private Action mEndAnimationCallback;

        private MovieClip mTarget_mc;
        private MovieClip mBadge_mc;


        public LiliaNavMainPanelViewMission(MovieClip asset, LiliaStatusBit bit) : base (asset)
        {
            StatusBit = bit;
            // Stopping the clip keeps it from playing through its state frames; the state is then
            // set only through gotoAndStop.
            mTarget_mc = (mAsset_mc as MovieClip);
            mTarget_mc.stop();
        }

        public override void Destroy()
        {
            mEndAnimationCallback = null;
            base.Destroy();
        }

        public void StartCompleteAnimation(Action completeCallback)
        {
            mEndAnimationCallback = completeCallback;
            Complete();
            StartBadgeAnimation();
        }

        public void Complete()
        {
            // If the badge already exists, AddBadge only stops its tweens, leaving it at whatever
            // alpha and scale it had.
            mTarget_mc.gotoAndStop(3);
            AddBadge();
        }

        public void Uncomplete()
        {
            mTarget_mc.gotoAndStop(1);
            HideBadge();
            alpha = 1f;
        }

        public void Highlight()
        {
            AudioManager.PlayAudioEvent("sfx_sys068_s");
            mTarget_mc.gotoAndStop(2);
            // Scales up to 1.13 over 0.1 s, then bounces back to 1 over 0.4 s once the first tween
            // completes.
            ScaleTo(    mTarget_mc,
                        1.13f, 0.1f, 
                        transition: "easeOutExpo")
                .OnComplete(()=>{
                    ScaleTo(    mTarget_mc,
                                1f, 0.4f,
                                transition: "easeOutBounce");
                });
        }

        private void EndAnimation()
        {
            if (mEndAnimationCallback != null) 
            {
                mEndAnimationCallback();
                mEndAnimationCallback = null;
            }
        }

        private void StartBadgeAnimation()
        {
            // AddBadge guarantees the clip exists, and HideBadge then sets alpha 0 and scale 1.5,
            // so both tweens below start from that state.
            AddBadge();
            HideBadge();

            // Both tweens share a 0.15 s delay; the fade lasts 0.1 s and the shrink 0.4 s, so
            // EndAnimation runs about 0.55 s after the start.
            var tDelay = 0.15f;

            FadeIn(mBadge_mc, 0.1f, tDelay)
                .OnStart(() => {
                });

            ScaleTo(    mBadge_mc,
                        1f, 0.4f, tDelay,
                        transition: "easeOutBounce")
                .OnComplete(()=> {
                    EndAnimation();
                });
        }

        private void AddBadge()
        {
            if (mBadge_mc != null) 
            {
                RemoveTweens(mBadge_mc);
                return;
            }

            mBadge_mc = LinkageSWF.CreateMovieClip(LinkageSWF.COMMON_LILIA_NAV, "MissionCompletedBadge");
            // The offset is relative to this mission view, which is the badge's parent.
            mBadge_mc.x = -370;
            mBadge_mc.y = -7;
            addChild(mBadge_mc);
        }

        private void HideBadge()
        {
            if (mBadge_mc != null)
            {
                RemoveTweens(mBadge_mc);
                mBadge_mc.alpha = 0;
                Scale(mBadge_mc, 1.5f);
            }
        }
    }
}
