/*
 * Builds and runs the result screen shown after a black-versus-white match. The constructor stores
 * the match number and the white, black and own win counts, then loads the "BWMatchResultDisplay"
 * clip, finds its four parts, adds the number texts and lays them out. `Show` switches the cameras
 * and layers over and starts two things at once: the staggered zoom-and-fade tweens from
 * `ShowTitle`, and a serial coroutine. That coroutine fades the white light, adds the close
 * button, waits five seconds and then calls `Close`. `Close` can also be reached through the
 * button, and it runs the completion callback at most once. `Destroy` undoes the camera state and
 * stops the coroutine without firing the callback.
 */
using System;
using System.Collections;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main.Helpers;
using BraleZo.ReversiD.Main.Utils;
using BraleZo.ReversiD.UIControls;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;
using pumpkin.display;
using pumpkin.tweener;
using UnityEngine;

namespace BraleZo.ReversiD.Main.Views {
    public class BWMatchResultDisplay : AppDisplayObjectContainer {
        private MovieClip mTop_mc;
        private MovieClip mTopUnder_mc;
        private DisplayObjectContainer mBanner_mc;
        private MovieClip mBottom_mc;

        /// <summary>
        /// Holds the serial coroutine started in `StartAnimation`, so that `Close` and `Destroy`
        /// can stop it.
        /// </summary>
        private Routine2 mAnimationTask;

        private const int DISPLAY_INTERVAL_SECONDS = 5;

        private GameObject mEffect_go;
        private UIButton mCloseButton;

        private BackgroundView mLight_mc;

        private BitmapFontDisplay mBWMatchNum_mc;
        private BitmapFontDisplay mBlackWinCount_mc;
        private BitmapFontDisplay mWhiteWinCount_mc;
        private BitmapFontDisplay mMyWinCount_mc;

        /// <summary>
        /// Runs when the screen closes, then is cleared, so it fires once whether the close comes
        /// from a tap or from the timer.
        /// </summary>
        private Action mCompleteCallback;

        private int Num;

        private int WhiteWinCount;
        private int BlackWinCount;
        private int WinCount;

        private string[] mCustomSwfName;

        public BWMatchResultDisplay(int num, int wWinCount, int bWinCount, int winCount, string[] customSWFName, Action completeCallback) {
            Num = num;
            WhiteWinCount = wWinCount;
            BlackWinCount = bWinCount;
            WinCount = winCount;
            mCustomSwfName = customSWFName;
            mCompleteCallback = completeCallback;
            AddChildren();
        }

        public override void Destroy() {
            // The callback is nulled before anything else can call `Close`, so destroying the
            // display never reports completion.
            base.Destroy();
            Activate(false);
            RemoveEffect();
            mCompleteCallback = null;
            DestroyCloseButton();
            UnityUtils.StopCoroutine(mAnimationTask);
        }

        public void Show() {
            // `Activate(true)` must come before the tweens so that the 3D layers for the particle
            // effect are live when the banner appears.
            Activate(true);
            StartAnimation();
        }

        /// <summary>
        /// Positions the four parts, then creates the three win-count texts inside the bottom clip,
        /// nudges them by digit count and shrinks wide counts. It reads the `mTop_mc` and
        /// `mBottom_mc` fields set by `InitTitle`, so it has to run after it.
        /// </summary>
        protected override void Layout() {
            base.Layout();
            float scale = LayoutUtils.MIN_SCALE;

            if (mTop_mc != null) LayoutCenterXAt(mTop_mc, scale, mTop_mc.y);
            if (mTopUnder_mc != null) LayoutCenterXAt(mTopUnder_mc, scale, mTopUnder_mc.y);
            if (mBanner_mc != null) LayoutCenterXAt(mBanner_mc, scale, mBanner_mc.y, false);
            if (mBottom_mc != null) LayoutCenterXAt(mBottom_mc, scale, mBottom_mc.y);

            float yPadding = -2;
            float yMargin = 5;
            
            mTop_mc.x += 1;
            // Each count is placed at the top-left of its named marker clip inside `mBottom_mc`
            // and has a "W" suffix, for example 12 becomes "12W".
            mWhiteWinCount_mc = SetBitmapTextWithShadow(mBottom_mc, GetOffsetFromOtherClip(mBottom_mc, "w_win_count", Align.LEFT, VAlign.TOP), NumberStyle.SILVER164, 115f, WhiteWinCount + "W", Align.CENTER);
            mBlackWinCount_mc = SetBitmapTextWithShadow(mBottom_mc, GetOffsetFromOtherClip(mBottom_mc, "b_win_count", Align.LEFT, VAlign.TOP), NumberStyle.SILVER164, 115f, BlackWinCount + "W", Align.CENTER);
            mMyWinCount_mc = SetBitmapTextWithShadow(mBottom_mc, GetOffsetFromOtherClip(mBottom_mc, "my_win_count", Align.LEFT, VAlign.TOP), NumberStyle.GOLD164, 115f, WinCount + "W", Align.CENTER);
            mBWMatchNum_mc.y += yPadding;
            // Lifts each count by its own height, less a 5 px margin, so the text sits above the
            // marker's top edge.
            mWhiteWinCount_mc.y += -mWhiteWinCount_mc.height + yMargin;
            mBlackWinCount_mc.y += -mBlackWinCount_mc.height + yMargin;
            mMyWinCount_mc.y += -mMyWinCount_mc.height + yMargin;

            // Moves longer numbers left so they stay centered: 3 px per extra digit for the white
            // and black counts, and 4 px for the own count. For example, 123 wins has 3 digits and
            // shifts 6 px.
            mWhiteWinCount_mc.x -= ((MathUtils.GetDigit(WhiteWinCount) - 1) * 3);
            mBlackWinCount_mc.x -= ((MathUtils.GetDigit(BlackWinCount) - 1) * 3);
            mMyWinCount_mc.x -= ((MathUtils.GetDigit(WinCount) - 1) * 4);

            int digit1 = MathUtils.GetDigit(BlackWinCount);
            int digit2 = MathUtils.GetDigit(WhiteWinCount);

            float clampWidth = 400;

            // Only counts of five or more digits are shrunk. The scale is 400 divided by the width
            // of the text with more digits, where a tie uses the white text. Both counts share
            // that scale so they match.
            if (digit1 > 4 || digit2 > 4) {
                // For example, a white text 500 px wide gives 400 / 500 = 0.8. `ClampBitMapFont`
                // ignores any scale of 1 or more.
                float clampScale = clampWidth / (digit1 <= digit2 ? mWhiteWinCount_mc.width : mBlackWinCount_mc.width);
                ClampBitMapFont(mBlackWinCount_mc, clampScale, VAlign.BOTTOM);
                ClampBitMapFont(mWhiteWinCount_mc, clampScale, VAlign.BOTTOM);
            }
        }

        /// <summary>
        /// Scales the target and caps its width at the stage width, keeping the aspect ratio. It
        /// then maps `psdY`, measured against a 768-unit design height, onto the stage.
        /// </summary>
        private void LayoutCenterXAt(DisplayObject target_mc, float scale, float psdY, bool isLeftTopAnchor = true) {
            Scale(target_mc, scale);
            
            float maxWidth = LayoutUtils.STAGE_W;
            if (target_mc.width >= maxWidth) {
                target_mc.width = maxWidth;
                target_mc.scaleY = target_mc.scaleX;
            }
            
            float stageHeight = 768;
            // The design y becomes a fraction of half the stage height, offset from the middle. If
            // `STAGE_H` is 1000, `psdY` 384 gives offset -0.5 and y 250, while `psdY` 768 gives
            // the center, 500.
            float offsetY = (psdY - stageHeight) / stageHeight;
            float hYhalf = LayoutUtils.STAGE_H * 0.5F;
            target_mc.y = hYhalf + offsetY * hYhalf;

            // A top-left-anchored clip is centered by subtracting half its width. A
            // center-anchored clip, such as the banner, sits on the stage center and moves down by
            // half its height instead.
            if (isLeftTopAnchor) {
                target_mc.x = LayoutUtils.STAGE_W * 0.5F - target_mc.width * 0.5F;
            }
            else {
                target_mc.x = LayoutUtils.STAGE_W * 0.5F;
                target_mc.y += target_mc.height * 0.5f;
            }


        }

        private void AddChildren() {
            // The asset has to exist before `InitTitle` looks up its named children, and `Layout`
            // then uses those lookups.
            AddAsset(LinkageSWF.CreateMovieClip(LinkageSWF.BWMATCH, "BWMatchResultDisplay"));
            InitTitle();
            Layout();
        }

        private void InitTitle() {
            mTop_mc = AsMovieClip(mAsset_mc, "resulttop_mc");
            mTopUnder_mc = AsMovieClip(mAsset_mc, "resulttop_under_mc");
            mBanner_mc = AsMovieClip(mAsset_mc, "banner_mc");
            mBottom_mc = AsMovieClip(mAsset_mc, "resultwin_mc");

            // The match number is drawn left-aligned just past the right edge of the "title_txt"
            // marker, so longer numbers grow to the right.
            mBWMatchNum_mc = SetBitmapTextWithShadow(mTop_mc, GetOffsetFromOtherClip(mTop_mc, "title_txt", Align.RIGHT, VAlign.TOP), NumberStyle.GOLD164, 115f, Num + "", Align.LEFT);

            // Picks the white team's banner when black wins are fewer than or equal to white wins,
            // so a tie shows the white banner. The banner is offset by half its size so it is
            // centered on `mBanner_mc`.
            MovieClip banner = LinkageSWF.CreateMovieClip(mCustomSwfName, BlackWinCount <= WhiteWinCount ? "Banner_W" : "Banner_B");
            if (banner != null) {
                mBanner_mc.addChild(banner);
                banner.x -= banner.width / 2;
                banner.y -= banner.height / 2;
            }

            // All four parts start fully transparent because the tweens in `ShowTitle` fade them
            // in.
            mTop_mc.alpha = 0;
            mTopUnder_mc.alpha = 0;
            mBanner_mc.alpha = 0;
            mBottom_mc.alpha = 0;
        }

        /// <summary>
        /// Adds a white full-screen view that starts hidden. Any earlier one is destroyed first, so
        /// only one exists at a time.
        /// </summary>
        private void AddBrightnessLight() {
            RemoveBrightnessLight();
            mLight_mc = new BackgroundView(BackgroundStyle.WHITE);
            addChild(mLight_mc);
            mLight_mc.visible = false;
        }

        private void RemoveBrightnessLight() {
            if (mLight_mc != null) {
                mLight_mc.Destroy();
                mLight_mc = null;
            }
        }

        private void AddEffect() {
            // Plays the sound and creates the particle effect together. An earlier effect is
            // removed first so repeated calls do not stack.
            AudioManager.PlayAudioEvent("sfx_sys035");
            RemoveEffect();
            mEffect_go = ParticleFactory.CreateCardRarity(RarityType.A, CameraHelper.Front3DLayer, CameraHelper.Back3DLayer);
        }

        private void RemoveEffect() {
            if (mEffect_go != null) {
                UnityEngine.Object.Destroy(mEffect_go);
                mEffect_go = null;
            }
        }

        /// <summary>
        /// The title tweens run on their own timers and are not part of the coroutine. The screen
        /// therefore auto-closes about five seconds after the light fade and button setup, whatever
        /// the tweens are doing.
        /// </summary>
        private void StartAnimation() {
            ShowTitle();
            mAnimationTask = Routine2.Serial(
              ShowBrightnessLight(),
              Routine2.Func(InitCloseButton),
              Routine2.Wait(DISPLAY_INTERVAL_SECONDS),
              Routine2.Func(Close)
            );
            UnityUtils.StartCoroutine(mAnimationTask);
        }

        private void InitCloseButton() {
            // The button wraps this whole display, and its press uses the same `Close` path as the
            // timer.
            mCloseButton = new UIButton(this, (sender) => {
                Close();
            });
            mCloseButton.PressedColor = Color.white;
        }

        private void DestroyCloseButton() {
            if (mCloseButton != null) {
                mCloseButton.Destroy();
                mCloseButton = null;
            }
        }

        /// <summary>
        /// Can run from the timer step or from a button press. The stop call ends the coroutine in
        /// either case, so the timer cannot call `Close` a second time.
        /// </summary>
        private void Close() {
            Activate(false);
            visible = false;

            UnityUtils.StopCoroutine(mAnimationTask);

            if (mCompleteCallback != null) {
                mCompleteCallback();
                mCompleteCallback = null;
            }
        }

        /// <summary>
        /// `true` turns on the 3D cameras and the back 2D camera and hides both the main background
        /// and the UI layer; `false` reverses all four.
        /// </summary>
        private void Activate(bool isActive) {
            CameraHelper.Activate3Ds(isActive);
            CameraHelper.ActivateBack2D(isActive);
            MainScene.Instance.HiddenBackground = isActive;
            CameraHelper.UILayer.visible = !isActive;
        }

        /// <summary>
        /// Starts a 0.3 s linear fade on the light and polls each frame until its completion
        /// handler clears `animating`. Afterwards the light is left visible with alpha 0.
        /// </summary>
        private IEnumerator ShowBrightnessLight() {
            bool animating = true;
            if (mLight_mc == null) AddBrightnessLight();

            FadeOut(mLight_mc, 0.3f, 0.0f, true, "linear").OnComplete(() => {
                animating = false;
            });

            while (animating) {
                yield return null;
            }

            mLight_mc.alpha = 0;
            mLight_mc.visible = true;
        }

        /// <summary>
        /// The timeline runs as follows. The top part goes from 0 to 0.4 s and the part under it
        /// from 0.2 to 0.6 s, both shrinking from double size. The banner goes from 0.9 to 1.4 s
        /// and fires the sound and effect as it starts. The bottom part only fades in, from 1.7 to
        /// 1.9 s, at scale 1. The initial values of the locals are all replaced before first use.
        /// </summary>
        private void ShowTitle() {
            float delayTime = 0f;
            float durationTime = 0f;
            string timing = "";
            float defaultScale = 1f;

            delayTime = 0f;
            durationTime = 0.4f;
            timing = "easeInOutExpo";
            defaultScale = 2f;

            SetAnimation(mTop_mc, durationTime, delayTime, timing, defaultScale, null, true);
            delayTime = 0.2f;
            durationTime = 0.4f;
            SetAnimation(mTopUnder_mc, durationTime, delayTime, timing, defaultScale, null, true);

            delayTime = 0.9f;
            durationTime = 0.5f;
            SetAnimation(mBanner_mc, durationTime, delayTime, timing, defaultScale, AddEffect, false);

            delayTime = 1.7f;
            durationTime = 0.2f;
            defaultScale = 1f;
            SetAnimation(mBottom_mc, durationTime, delayTime, timing, defaultScale, null, true);
        }

        /// <summary>
        /// Records the final position and scale, blows the clip up by `defaultScale`, then tweens
        /// it back. The fade-in and `onStart` run when the scale tween actually begins, after
        /// `delay`.
        /// </summary>
        private void SetAnimation(DisplayObject mc, float time, float delay, string timing, float defaultScale, Action onStart = null, bool isLeftTopAnchor = true) {
            float originalScaleX = mc.scaleX;

            float toX = mc.x;
            float toY = mc.y;

            if (isLeftTopAnchor) {
                // For a top-left-anchored clip, the enlarged clip is shifted up and left by half
                // its extra size so it grows around its center. For example, a 200 px wide clip at
                // scale 2 moves 100 px left, then `MoveTo` brings it back to `toX` and `toY`.
                mc.x -= (mc.width * defaultScale - mc.width) / 2f;
                mc.y -= (mc.height * defaultScale - mc.height) / 2f;
            }

            // Both axes take the x scale, so a clip with unequal x and y scales ends up uniform.
            Scale(mc, originalScaleX * defaultScale);
            ScaleTo(mc, originalScaleX, time, delay, false, timing).OnStart(() => {
                FadeIn(mc, time, 0, false, timing);
                if (onStart != null) onStart();
            });

            if (isLeftTopAnchor) {
                MoveTo(mc, toX, toY, time, delay, false, timing);
            }

        }

        /// <summary>
        /// Creates a bitmap-font number text, offsets it from its default position, and puts it in
        /// `parent_mc`, or in the root asset when no parent is given.
        /// </summary>
        private BitmapFontDisplay SetBitmapTextWithShadow(MovieClip parent_mc, Vector2 offset, NumberStyle style, float size, string value, Align align = Align.LEFT) {
            var target_mc = BitmapFontDisplay.Create(LinkageSWF.MAIN_NUMBERS, style, align);
            target_mc.Size = size;
            target_mc.String = value;
            target_mc.x += offset.x;
            target_mc.y += offset.y;

            if (parent_mc == null) {
                mAsset_mc.addChild(target_mc);
            }
            else {
                parent_mc.addChild(target_mc);
            }

            // The shadow offsets of the factory's own example (4 percent of the size).
            BitmapFontDisplayFactory.AddShadow(target_mc, value, 4f, 4f);
            return target_mc;
        }

        /// <summary>
        /// Shrinks a text in place while keeping the anchored edge fixed. The anchor is 0 for TOP,
        /// 0.5 for MIDDLE and 1 for anything else. For example, a height of 100 at scale 0.8 with a
        /// bottom anchor gives offsetY 20, and the text moves down 16.
        /// </summary>
        private void ClampBitMapFont(BitmapFontDisplay mc, float clampScale, VAlign valign) {
            float anchor = valign == VAlign.TOP ? 0 : valign == VAlign.MIDDLE ? 0.5f : 1;

            if (clampScale < 1) {
                float offsetY = mc.height * (1 - clampScale) * anchor;
                mc.scaleX *= clampScale;
                mc.scaleY *= clampScale;
                mc.y += offsetY * clampScale;
            }
        }

        /// <summary>
        /// Returns a point on the named child of `parent_mc`: RIGHT adds the child's full width and
        /// CENTER half of it, and BOTTOM and MIDDLE do the same with its height. If the child is
        /// missing, the parent's own position is returned instead.
        /// </summary>
        private Vector2 GetOffsetFromOtherClip(MovieClip parent_mc, string propetyName, Align align = Align.LEFT, VAlign valign = VAlign.TOP) {

            MovieClip mc = AsMovieClip(parent_mc, propetyName);
            if (mc == null) {
                return new Vector2(parent_mc.x, parent_mc.y);
            }

            float hOffset = (align == Align.RIGHT ? mc.width : align == Align.CENTER ? mc.width / 2 : 0);
            float vOffset = (valign == VAlign.BOTTOM ? mc.height : valign == VAlign.MIDDLE ? mc.height / 2 : 0);

            return new Vector2(mc.x + hOffset, mc.y + vOffset);
        }
    }
}
