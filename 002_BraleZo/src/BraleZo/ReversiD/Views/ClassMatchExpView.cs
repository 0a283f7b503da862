/*
 * Shows class-match points after a battle: a gold point counter, a tier bar and a red "remaining
 * points" number. The constructor moves the inherited plate parts down, and Build creates the
 * number displays. ClassMatchPointTask then animates the bar frame by frame from the points before
 * the battle towards the target, with a particle effect on the bar tip. A full-screen tap layer
 * skips the animation and then waits for a tap to close. UpdateBar and OneTimeUpdateBar share the
 * bar, remain and expDisp fields, so Build must run before either coroutine.
 */
using pumpkin.display;
using pumpkin.events;
using System;
using System.Collections;
using System.Collections.Generic;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Battles.Models.ClassMatch;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Presentations;
using BraleZo.ReversiD.Utils;
using UnityEngine;
using BraleZo.ReversiD.AssetBundles;

namespace BraleZo.ReversiD.Views
{
    public class ClassMatchExpView : ExpView
    {
        /// <summary>
        /// Vertical offset added to the point label, the bar and the remain group. Build also uses
        /// it to place the counter at 210 on tablets and 110 elsewhere.
        /// </summary>
        private readonly float PLATE_MARGIN = UnityUtils.IsTablet ? 250 : 150;

        public ClassMatchExpView(MovieClip asset) : base(asset)
        {
            var mcLabel = asset.getChildByName<MovieClip>("label_exp");
            mcLabel.visible = false;
            var mcPoint = asset.getChildByName<MovieClip>("labelGetPoint");
            mcPoint.y += PLATE_MARGIN;
            var bar = asset.getChildByName<MovieClip>("bar");
            bar.y += PLATE_MARGIN;
            // The remain group stays hidden until Build has filled it with remainDisp.
            remain.y += PLATE_MARGIN;
            remain.visible = false;
            rank.visible = false;
            asset.mouseEnabled = asset.mouseChildrenEnabled = false;
        }

        public override IEnumerator Build()
        {
            DisplayObjectContainer expDispContainer = new DisplayObjectContainer();
            expDispContainer.x = 82.825f;
            // The counter sits 40 units above the shifted bar.
            expDispContainer.y = PLATE_MARGIN - 40;

            expDisp = BitmapFontDisplay.Create(LinkageSWF.MAIN_NUMBERS, NumberStyle.GOLD164, Align.RIGHT);
            expDisp.Size = 165.65f;

            var label_mc = BitmapFontDisplay.Create(LinkageSWF.MAIN_NUMBERS, NumberStyle.GOLD164, Align.LEFT);
            label_mc.String = "pt";
            expDisp.AddLabel(label_mc);
            // Shrinks the "pt" suffix to 85% so it reads as a unit next to the bigger
            // right-aligned number.
            expDisp.Label.scaleX = expDisp.Label.scaleY = 0.85F;
            label_mc.x = 12;
            label_mc.y = 25;

            remainDisp = BitmapFontDisplay.Create(LinkageSWF.MAIN_NUMBERS, NumberStyle.RED164, Align.LEFT, 0.9f);
            remainDisp.Size = 85;
            remainDisp.Num = 0;
            // Right-aligns the remain group at x = 430. Each change of remainDisp.Num must repeat
            // this, because the width changes with the digit count.
            remain.x = 430 - remainDisp.width;
            remain.visible = true;

            expDispContainer.addChild(expDisp);
            rank.addChild(rankDispContainer);
            remain.addChild(remainDisp);

            addChild(expDispContainer);
            yield return null;
        }


        public IEnumerator ClassMatchPointTask(ClassMatchRegistDTO classup, bool reqWaitTap = true, bool toClassChange = true)
        {
            var tap = false;
            // A transparent overlay the size of the screen catches taps. It is added to the stage
            // root, so it stays separate from this view.
            MovieClip mcTap = LinkageSWF.CreateMovieClip(LinkageSWF.BATTLE_CLEAR, "trans");
            mcTap.mouseChildrenEnabled = false;
            mcTap.name = "expHit";
            mcTap.width = Screen.width;
            mcTap.height = Screen.height;
            UniSWFUtils.StageRef.addChild(mcTap);
            EventDispatcher.EventCallback handlerTap = (e) =>
            {
                // The handler removes itself, so only the first tap counts. A tap made while the
                // particle asset is still loading also skips the animation.
                mcTap.removeAllEventListeners(MouseEvent.MOUSE_DOWN);
                tap = true;
            };
            mcTap.addEventListener(MouseEvent.MOUSE_DOWN, handlerTap);

            var loader = AssetBundleUtils.LoadBattleParticle("ExpStar", true);
            while (loader.keepWaiting)
            {
                yield return null;
            }

            var go = UnityUtils.CreateParticle(loader.GetAsset<GameObject>(), 16);
            OverlayParticlesCamera.AddGameObject(go, GetBarPos());
            OverlayParticlesCamera.SetGoLocation(go, GetBarPos());
            
            var ps = go.GetComponent<ParticleSystem>();

            var emission = ps.emission;
            // Emission stays off until UpdateBar finds the particle in a steady position.
            emission.enabled = false;

            var start_Before = classup.ClassPoint_Before;
            var pointExpStart = start_Before;
            // The end point is the next-class threshold when points rise into a new class, the
            // current class floor when they fall out of it, and otherwise the final points.
            var end_NextPrevAfter = classup.IsIncrease
                ? classup.IsClassChange ? classup.NextClassFromPoint_Before.Value : classup.ClassPoint_After
                : classup.IsClassChange ? classup.ClassFromPoint_Before : classup.ClassPoint_After;
            var pointExplen = end_NextPrevAfter - start_Before;
            var exproot_len = pointExplen;
            // Without toClassChange, the animation starts at the class boundary that was crossed
            // and runs on to the final points. pointExplen still holds the whole before-to-after
            // gain, so the counter shows the full amount.
            if (!toClassChange)
            {
                start_Before = classup.IsIncrease ? (classup.NextClassFromPoint_Before ?? classup.ClassPoint_After) : classup.ClassFromPoint_Before;
                pointExpStart = start_Before;
                end_NextPrevAfter = classup.ClassPoint_After;
                pointExplen = classup.ClassPoint_After - classup.ClassPoint_Before;
                exproot_len = end_NextPrevAfter - start_Before;
            }
            var classUpperLimit = 0;
            var classUpperLimitPoint = new int?(0);
            if (classup.PromotionBattle)
            {
                classUpperLimit = classup.ClassFromPoint_Before;
                classUpperLimitPoint = classup.NextClassFromPoint_Before;
                // In a promotion battle the bar stops at the next-class threshold.
                end_NextPrevAfter = classUpperLimitPoint.Value;
            }
            else
            {
                classUpperLimit = classup.ClassFromPoint_After;
                classUpperLimitPoint = classup.NextClassFromPoint_After;
            }
            // If there is no higher class, the end point is used as the upper limit, so the
            // fraction below can still be computed.
            if (classUpperLimitPoint == null)
            {
                classUpperLimitPoint = end_NextPrevAfter;
            }
            var clipLength = 1.0f;
            var clipLength_0to1 = 1.0f;
            if (toClassChange)
            {
                // clipLength is the filled fraction of the red or blue bar within the class band
                // while the animation runs. clipLength_0to1 is the fraction shown in the final
                // frame.
                clipLength = classup.IsIncrease ? (classup.IsClassChange) ? 1.0f : (end_NextPrevAfter - classUpperLimit) / (float)(classUpperLimitPoint - classUpperLimit) : (classup.NextClassFromPoint_Before == null) ? 1.0f : (start_Before - classup.ClassFromPoint_Before) / (float)((classup.NextClassFromPoint_Before ?? 0) - classup.ClassFromPoint_Before);
                clipLength_0to1 = classup.IsIncrease ? (classup.IsClassChange) ? 1.0f : (end_NextPrevAfter - classUpperLimit) / (float)(classUpperLimitPoint - classUpperLimit) : (classup.IsClassChange) ? 0.0f : (end_NextPrevAfter - classUpperLimit) / (float)(classUpperLimitPoint - classUpperLimit);
            }
            else
            {
                clipLength = classup.IsIncrease ? (end_NextPrevAfter - classUpperLimit) / (float)(classUpperLimitPoint - classUpperLimit) : 1.0f;
                clipLength_0to1 = (end_NextPrevAfter - classUpperLimit) / (float)(classUpperLimitPoint - classUpperLimit);
            }

            var rate_exp_div_xxx = 0f;
            var makeBarSECtrl = classup.IsIncrease ? pointExpStart < end_NextPrevAfter : pointExpStart > end_NextPrevAfter;
            while ((makeBarSECtrl && !tap))
            {
                // Each frame, the current value is measured against the tier it falls in. If there
                // is no next tier, the end point is used instead.
                var prevClassLimit = classup.PrevTierPoint(pointExpStart);
                var nextClassLimit = classup.NextTierPoint(pointExpStart) ?? end_NextPrevAfter;
                var pointFromPrevClass = pointExpStart - prevClassLimit;
                var nextClassLimit_div_beforeClass = nextClassLimit - prevClassLimit;
                var rate_exp_div_destExp = (float)pointFromPrevClass / (float)nextClassLimit_div_beforeClass;
                var rate_left = nextClassLimit - pointExpStart;
                var rate_exp_div_aquired = (float)(pointExpStart - classup.ClassPoint_Before) / (float)pointExplen;
                var rate_exp_div_roopableExp = (float)(pointExpStart - start_Before) / (float)exproot_len;
                // When points fall without toClassChange, the frame that sits exactly on the class
                // floor is not drawn.
                if (toClassChange || classup.IsIncrease || pointExpStart != classup.ClassFromPoint_Before)
                {
                    UpdateBar(pointExplen, rate_exp_div_destExp, rate_exp_div_aquired, toClassChange || classup.IsIncrease || 0 != pointFromPrevClass ? clipLength : 0, rate_left, ps, classup.IsIncrease);
                }

                // The step size follows an ease curve: sin(π·progress) is 0 at both ends and 1 in
                // the middle. For a gain of 1000, width = 30 and nearWidth = 3. The first step is
                // 3 points, steps near the middle reach 33 and are clamped to 30, and steps slow
                // down again near the end.
                var width = pointExplen * 0.03f;
                var nearWidth = classup.IsIncrease ?
                    Mathf.Max(1, width * 0.1f)
                    :
                    Mathf.Min(-1, width * 0.1f);
                var seed = Mathf.Sin(Mathf.PI * rate_exp_div_roopableExp) * width + nearWidth;
                rate_exp_div_xxx = Mathf.Clamp(seed, nearWidth, width);
                var keepExp = pointExpStart;
                pointExpStart = Mathf.RoundToInt(pointExpStart + rate_exp_div_xxx);
                // Makes sure every frame moves the value, even when rounding would keep it the
                // same.
                if (keepExp == pointExpStart) { pointExpStart++; }
                makeBarSECtrl = classup.IsIncrease ? pointExpStart < end_NextPrevAfter : pointExpStart > end_NextPrevAfter;
                yield return null;
            }
            // The remaining count is the gap from the end point to the next tier. It is 0 when a
            // rise ends in a class change during a toClassChange animation.
            var curClassLimitPoint = classup.NextTierPoint(end_NextPrevAfter).HasValue && (!toClassChange || !classup.IsIncrease || !classup.IsClassChange)
                ? classup.NextTierPoint(end_NextPrevAfter).Value - end_NextPrevAfter
                : 0;
            // Draws the final state, whether the loop finished or was skipped by a tap. The factor
            // 1f makes the counter show the full pointExplen.
            UpdateBar(pointExplen, clipLength_0to1, 1f, clipLength_0to1, curClassLimitPoint, ps, classup.IsIncrease);
            // Clears the skip handler before a second tap is needed, so the same tap can't both
            // skip and close.
            mcTap.removeAllEventListeners(MouseEvent.MOUSE_DOWN);
            if (reqWaitTap)
            {
                var waitTap = true;
                // The closing tap removes the overlay and ends the wait.
                mcTap.addEventListener(MouseEvent.MOUSE_DOWN, (e) => { mcTap.removeAllEventListeners(MouseEvent.MOUSE_DOWN); UniSWFUtils.RemoveFromDisplayList(mcTap); waitTap = false; });
                while (waitTap)
                {
                    yield return null;
                }
            }
            else
            {
                UniSWFUtils.RemoveFromDisplayList(mcTap);
            }
        }

        public IEnumerator UpdateBarInClassDown(ClassMatchRegistDTO classup)
        {
            // The difference between the old class floor and the points before the battle. It is
            // shown at once with a full bar and a remaining count of 0.
            var aquire = classup.ClassFromPoint_Before - classup.ClassPoint_Before;
            return Utils.Routine2.Func(() => { OneTimeUpdateBar(aquire, 1, 0); });
        }

        /// <summary>
        /// Draws one frame: the grey bar for the position inside the tier, the red bar (rising) or
        /// blue bar (falling) for the class band, the particle position, the remaining count and
        /// the gained points.
        /// </summary>
        private void UpdateBar(int aquiredPoint, float per_curPoint_div_destPoint, float per_curPoint_div_aquired, float per_curPoint_div_len, int left, ParticleSystem p, bool isIncrease)
        {
            var emission = p.emission;

            exp_bar.scaleX = per_curPoint_div_destPoint;
            if (isIncrease)
            {
                exp_redbar.scaleX = per_curPoint_div_len;
            }
            else
            {
                exp_bluebar.scaleX = per_curPoint_div_len;
            }
            var vpos = p.transform.position;
            OverlayParticlesCamera.SetGoLocation(p.gameObject, GetBarPos());
            // The particle is moved to the bar tip. It emits only if it moved less than 0.5 units
            // this frame, so a frame where the tip jumps far emits nothing.
            emission.enabled = Vector3.Distance(vpos, p.transform.position) < 0.5f;
            if (remainDisp.Num != left)
            {
                remainDisp.Num = left;
                remain.x = 430 - remainDisp.width;
            }
            // The counter shows the gained points in proportion to progress. For example, a gain
            // of 1000 at 0.25 shows 250.
            expDisp.Num = Mathf.RoundToInt(aquiredPoint * per_curPoint_div_aquired);
        }

        private void OneTimeUpdateBar(int aquiredPoint, float per_curPoint_div_destPoint, int left)
        {
            // Clears both band bars so only the grey bar is shown.
            exp_redbar.scaleX = 0;
            exp_bluebar.scaleX = 0;
            exp_bar.scaleX = per_curPoint_div_destPoint;
            remainDisp.Num = left;
            remain.x = 430 - remainDisp.width;
            expDisp.Num = aquiredPoint;
        }
    }
}
