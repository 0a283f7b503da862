/*
 * Shows a star-earned effect: a class-specific star clip at stage center and a shared title below
 * it. Both pop in from zero scale, a sound plays when the star tween starts, and the completion
 * runs when the title tween ends.
 */
using pumpkin.tweener;
using System;
using UnityEngine;

using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;

namespace BraleZo.ReversiD.Main.Views.PvPBattle
{
    public class StarGetView : AppDisplayObjectContainer
    {
        private pumpkin.display.MovieClip mStar_mc;
        private pumpkin.display.MovieClip mTitle_mc;

        public StarGetView(ClassMatchId classId)
        {
            AddChildren(classId);
            Layout();
        }

        public void StartAnimation(Action completion)
        {
            // Captures the layout scale before zeroing it, so the tween returns to that size.
            float scale = mStar_mc.scaleX;
            Scale(mStar_mc, 0f);
            ScaleTo(mStar_mc, scale, 0.3f, 0.1f, false, "easeInOutExpo").
                OnStart(delegate { AudioManager.PlayAudioEvent("sfx_sys051_s"); });
            scale = mTitle_mc.scaleX;
            Scale(mTitle_mc, 0f);
            // The 0.4 delay starts the title once the star's 0.1 delay plus 0.3 tween is done.
            ScaleTo(mTitle_mc, scale, 0.3f, 0.4f, false, "easeInOutExpo").OnComplete(delegate { completion.Invoke(); });
        }

        protected override void Layout()
        {
            base.Layout();
            Scale(mStar_mc, LayoutUtils.MIN_SCALE);
            Scale(mTitle_mc, LayoutUtils.MIN_SCALE);
            mStar_mc.x = LayoutUtils.STAGE_W * 0.5f;
            mStar_mc.y = LayoutUtils.STAGE_H * 0.5f;
            mTitle_mc.x = LayoutUtils.STAGE_W * 0.5f;
            // The title sits below the star, lowered by the star's scaled height.
            mTitle_mc.y = mStar_mc.y + mStar_mc.height;
        }

        private void AddChildren(ClassMatchId classId)
        {
            // Takes the enum name up to its first underscore; a name with no underscore is used
            // whole.
            var classPrefix = classId.ToString().Split('_')[0];
            mStar_mc = LinkageSWF.CreateMovieClip(LinkageSWF.PVP_BATTLE, "StarGet_" + classPrefix);
            addChild(mStar_mc);
            mTitle_mc = LinkageSWF.CreateMovieClip(LinkageSWF.PVP_BATTLE, "StarGet");
            addChild(mTitle_mc);
        }
    }
}
