/*
 * Plays a class-up label animation. The constructor loads the "ClassUpView" clip and hides the
 * effect. StartStageEffect-style callers then call StartAnimation, which grows the icon container
 * back from zero and drops each numbered label into place with staggered fade, scale and move
 * tweens. The completion callback runs when the last label's move tween finishes.
 */
using System;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Utils;
using pumpkin.display;

namespace BraleZo.ReversiD.Views.ClassMatch.StageEffect
{
    public class ClassUpLabelEffect : AppDisplayObjectContainer, IClassChangeLabelEffect
    {
        /// <summary>
        /// Created empty here and only scaled, starting at LayoutUtils.MIN_SCALE; StartAnimation
        /// grows it back to the scale it held before the call.
        /// </summary>
        private AppDisplayObjectContainer mIconContainer_mc;

        public ClassUpLabelEffect()
        {
            mIconContainer_mc = new AppDisplayObjectContainer();
            this.AddAsset(LinkageSWF.CreateMovieClip(LinkageSWF.PVP_BATTLE, "ClassUpView"));

            Scale((DisplayObject)mIconContainer_mc, LayoutUtils.MIN_SCALE);
            Scale(mAsset_mc, LayoutUtils.MAX_SCALE);
            visible = false;
        }

        public void StartAnimation(Action completion)
        {
            this.visible = true;
            var icon = mIconContainer_mc;

            var scale_x = icon.scaleX;
            Scale(icon, 0);
            ScaleTo(icon, scale_x, 0, 0, false, "easeInOutExpo");

            // Labels are looked up as "c_1_mc" through "c_N_mc", where N is the asset's child
            // count.
            int i = 1, numChildren = mAsset_mc.numChildren;
            var del = 0.15f;
            for (; i <= numChildren; i++)
            {
                var labelMc = AsMovieClip(mAsset_mc, "c_" + i + "_mc");
                // Each label starts 0.15 s after the previous one, after a 0.5 s lead; for
                // example, label 3 starts at 0.5 + 2 × 0.15 = 0.8 s.
                float d = (i - 1) * del + 0.5f;
                labelMc.visible = false;
                Scale(labelMc, 4);
                FadeIn(labelMc, 0.1f, d, false, "linear");
                ScaleTo(labelMc, 1, 0.25f, d, false, "easeInOutBack");
                // The target is read before the lines below shift the label up 100 and to x = 0,
                // so the tween carries it back to its authored place.
                var tween = MoveTo(labelMc, labelMc.x, labelMc.y, 0.35f, d, false, "easeOutBack");
                // Only the last label's tween reports completion; if the asset has no children,
                // completion is never called.
                if(i == numChildren)
                {
                    tween.OnComplete(() => { completion(); });
                }
                labelMc.y -= 100;
                labelMc.x = 0;
            }
        }

        public void Dispose()
        {

        }
    }
}
