/*
 * Plays a class-up effect: a large class icon pops in at stage center, then the child clips of a
 * linked SWF appear one by one below it. The icon is offset by half its size inside a container,
 * so scaling the container grows it from its center. StartAnimation invokes its completion when
 * the last child's move tween ends.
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
    public class ClassUpView : AppDisplayObjectContainer
    {
        private AppDisplayObjectContainer mIconContainer_mc;
        private ClassMatchIconView mIcon_mc = null;

        public ClassUpView(ClassMatchId classId)
        {
            mIcon_mc = ClassMatchIconView.CreateLarge(classId);
            mIconContainer_mc = new AppDisplayObjectContainer();
            mIconContainer_mc.addChild(mIcon_mc);
            // Putting the icon's center on the container origin makes the scale tweens grow it in
            // place.
            mIcon_mc.x = mIcon_mc.width * -0.5f;
            mIcon_mc.y = mIcon_mc.height * -0.5f;

            addChild(mIconContainer_mc);

            AddAsset(LinkageSWF.CreateMovieClip(LinkageSWF.PVP_BATTLE, "ClassUpView"));
            Scale(mIconContainer_mc, LayoutUtils.MIN_SCALE);
            Scale(mAsset_mc, LayoutUtils.MAX_SCALE);

            mIconContainer_mc.x = LayoutUtils.STAGE_W * 0.5f;
            mIconContainer_mc.y = LayoutUtils.STAGE_H * 0.5f;
            mAsset_mc.x = LayoutUtils.STAGE_W * 0.48f;
            // The effect clip sits below the icon, lowered by the container's scaled height.
            mAsset_mc.y = mIconContainer_mc.y + mIconContainer_mc.height;
        }

        public void StartAnimation(Action completion)
        {
            float origScale = mIconContainer_mc.scaleX;
            Scale(mIconContainer_mc, 0f);
            ScaleTo(mIconContainer_mc, origScale, 0.3f, 0.1f, false, "easeInOutExpo");
            // Expects the clip's children to be named c_1_mc up to c_N_mc, where N is its child
            // count.
            int num = mAsset_mc.numChildren;
            for (int i = 1; i <= num; i++)
            {
                var effect_mc = AsMovieClip(mAsset_mc, "c_" + i + "_mc");
                // The delays are staggered 0.15 apart from 0.5: child 1 at 0.5, child 2 at 0.65,
                // child 3 at 0.8.
                float delay = (i - 1) * 0.15f + 0.5f;
                effect_mc.visible = false;
                Scale(effect_mc, 4f);
                FadeIn(effect_mc, 0.1f, delay, false, "linear");
                ScaleTo(effect_mc, 1f, 0.25f, delay, false, "easeInOutBack");
                // The move target is the child's current position, read before it is offset below.
                // Each child therefore slides from x 0 and 100 units higher back to its place
                // while fading in and shrinking from 4x to 1x.
                TweenerObj tween = MoveTo(effect_mc, effect_mc.x, effect_mc.y, 0.35f, delay, false, "easeOutBack");
                // Only the last child's tween calls completion; with no children it is never
                // called.
                if (i == num)
                {
                    tween.OnComplete(
                        delegate
                        {
                            completion.Invoke(); }
                    );
                }
                effect_mc.y -= 100f;
                effect_mc.x = 0f;
            }
        }
    }
}
