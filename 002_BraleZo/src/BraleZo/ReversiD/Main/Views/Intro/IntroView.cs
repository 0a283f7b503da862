/*
 * Plays the opening intro as a timed two-scene sequence over a splash image, then reports the end
 * through a callback whose flag says whether the user skipped. The constructor builds the display
 * tree, lays it out and starts one serial coroutine made of Scene1 and Scene2. The skip button's
 * tap handler stops that coroutine and runs its own short fade to black instead. Scene 1 texts are
 * created up front, but the wall scene is only built and laid out when Scene2 starts. FadeIn,
 * FadeInText and FadeOut return coroutines that set visibility and alpha when their step runs, so
 * they can be chained freely.
 */
using System;
using System.Collections;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Login.Views;
using BraleZo.ReversiD.Main.Helpers;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;
using pumpkin.display;
using pumpkin.events;
using UnityEngine;

namespace BraleZo.ReversiD.Main.Views.Intro
{
    public class IntroView : AppDisplayObjectContainer
    {
        /// <summary>
        /// Receives true from the skip path and false when Scene2 plays to its end.
        /// </summary>
        private Action<bool> mCompleteCallback;
        private MovieClip mSkipBtn_mc;

        /// <summary>
        /// Holds the whole Scene1 then Scene2 sequence so OnTapSkipBtn can stop it.
        /// </summary>
        private Routine2 mMovieTask;

        private MovieClip mAnimation_mc;
        private MovieClip mBlackRect_mc;
        private MovieClip mBlackRectBG_mc;
        private MovieClip mS1text1_mc;
        private MovieClip mS1text2_mc;
        private MovieClip mS1text3_mc;
        private SplashImageView mSplashView;

        private MovieClip mScene2_mc;
        private MovieClip mS2text1_mc;
        private MovieClip mS2text2_mc;
        private MovieClip mS2text3_mc;
        private MovieClip mWallPaint;
        private MovieClip mWallPaintZoom;

        public IntroView(Action<bool> completeCallback)
        {
            // AddChildren must run before Layout and StartMovie, which both read the clips it
            // assigns.
            this.mCompleteCallback = completeCallback;
            this.AddChildren();
            this.Layout();
            this.StartMovie();

            // The listener is removed again on the first tap, so the skip sequence can only start
            // once.
            this.mSkipBtn_mc.addEventListener(MouseEvent.CLICK, this.OnTapSkipBtn);
        }

        public override void Destroy()
        {
            base.Destroy();

            // The skip button is a direct child of this container rather than part of the intro
            // asset, so it is removed here separately.
            this.removeChild(this.mSkipBtn_mc);
        }

        protected override void Layout()
        {
            base.Layout();

            // The button is scaled to the stage and anchored at the stage's bottom-right point
            // (STAGE_W, STAGE_H).
            this.mSkipBtn_mc.ScaleToStageScale();
            this.mSkipBtn_mc.x = LayoutUtils.STAGE_W;
            this.mSkipBtn_mc.y = LayoutUtils.STAGE_H;

            // FitToStage scales and offsets the animation clip, which is why positions below are
            // converted into its local space.
            this.mAnimation_mc.FitToStage(0f, true);

            // sceen 1

            this.ToFullScreen(this.mBlackRect_mc);
            this.ToFullScreen(this.mBlackRectBG_mc);


            // The black cover stays hidden until it is faded in at the end of scene 1 or on skip;
            // the scene-1 texts stay hidden until FadeInText shows them.
            this.mBlackRect_mc.visible = false;
            this.mS1text1_mc.visible = false;
            this.mS1text2_mc.visible = false;
            this.mS1text3_mc.visible = false;
            // The texts come from a separate SWF and are reparented into the animation clip so
            // they share its fitted coordinate space.
            this.mAnimation_mc.addChild(this.mS1text1_mc);
            this.mAnimation_mc.addChild(this.mS1text2_mc);
            this.mAnimation_mc.addChild(this.mS1text3_mc);
            this.ScaleToWidthBase(this.mS1text1_mc);
            this.ScaleToWidthBase(this.mS1text2_mc);
            this.ScaleToWidthBase(this.mS1text3_mc);
            // Converts the device screen centre into the animation clip's local coordinates, so
            // the texts centre on screen whatever offset FitToStage applied.
            var pos = this.mAnimation_mc.globalToLocal(new Vector2(Screen.width / 2f, Screen.height / 2f));
            this.mS1text1_mc.y = pos.y;
            // Text 2 sits above and text 3 below the centre, each offset by 75% of its own scaled
            // height; a 100-unit tall text lands 75 units off centre. Text 1 holds the centre
            // alone and is faded out before these two appear.
            this.mS1text2_mc.y = pos.y - this.mS1text2_mc.height * (1 - 0.25f);
            this.mS1text3_mc.y = pos.y + this.mS1text3_mc.height * (1 - 0.25f);
            this.mS1text3_mc.x = this.mS1text2_mc.x = this.mS1text1_mc.x = pos.x;
        }

        private void OnTapSkipBtn(CEvent e)
        {
            // Logs the skip, hides and disarms the button, stops the main sequence, then fades to
            // black with the outro music before completing with true.
            FirstPlayHelper.Log(FirstPlayLogId.OPENING_SKIP);

            this.mSkipBtn_mc.removeEventListener(MouseEvent.CLICK, this.OnTapSkipBtn);
            this.mSkipBtn_mc.visible = false;
            this.mMovieTask.Stop();
            // Moves the black cover to index numChildren - 1 of the animation clip, just below its
            // topmost child, so the fade covers the scene beneath it.
            this.mAnimation_mc.addChildAt(this.mBlackRect_mc, this.mAnimation_mc.numChildren - 1);
            // The playing sound effect is stopped and its operation awaited before the outro BGM
            // starts; Complete(true) runs only after the 0.7 s fade.
            UnityUtils.StartCoroutine(
                Routine2.Serial(
                    AssetOperationManager.WaitForOperation(AudioUtils.StopSE()),
                    Routine2.Func(() =>
                    {
                        AudioUtils.PlayBGM("mus012");
                    }),
                    FadeIn(mBlackRect_mc, 0.7f),
                    Routine2.Func(() =>
                    {
                        Complete(true);
                    }))
                );
        }

        private void AddChildren()
        {
            this.AddAsset(LinkageSWF.CreateMovieClip(LinkageSWF.INTRO, "IntroView"));
            this.mSkipBtn_mc = LinkageSWF.CreateMovieClip(LinkageSWF.INTRO, "SkipBtn");
            this.mAnimation_mc = this.mAsset_mc.AsMovieClip("animation_mc");
            this.mBlackRect_mc = this.mAnimation_mc.AsMovieClip("s1_black");
            this.mBlackRectBG_mc = this.mAnimation_mc.AsMovieClip("s1_black_bg");
            this.mS1text1_mc = LinkageSWF.CreateMovieClip(LinkageSWF.INTRO_TEXT, "s1_txt1");
            this.mS1text2_mc = LinkageSWF.CreateMovieClip(LinkageSWF.INTRO_TEXT, "s1_txt2");
            this.mS1text3_mc = LinkageSWF.CreateMovieClip(LinkageSWF.INTRO_TEXT, "s1_txt3");
            this.mSplashView = new SplashImageView();
            // The splash view goes to index 0, behind the intro asset; the skip button is added
            // last and stays on top.
            this.addChildAt(this.mSplashView, 0);
            this.addChild(this.mSkipBtn_mc);
        }

        private void AddScene2()
        {
            // Builds the wall scene with its three texts and zoom clip, all hidden until the
            // Scene2 steps reveal them.
            this.mScene2_mc = LinkageSWF.CreateMovieClip(LinkageSWF.INTRO, "wall");
            this.mS2text1_mc = LinkageSWF.CreateMovieClip(LinkageSWF.INTRO_TEXT, "s2_txt1");
            this.mS2text2_mc = LinkageSWF.CreateMovieClip(LinkageSWF.INTRO_TEXT, "s2_txt2");
            this.mS2text3_mc = LinkageSWF.CreateMovieClip(LinkageSWF.INTRO_TEXT, "s2_txt3");
            this.mWallPaint = this.mScene2_mc.AsMovieClip("wallpaint");
            this.mWallPaintZoom = this.mScene2_mc.AsMovieClip("zoom");

            this.mScene2_mc.addChild(this.mS2text1_mc);
            this.mScene2_mc.addChild(this.mS2text2_mc);
            this.mScene2_mc.addChild(this.mS2text3_mc);
            this.mS2text3_mc.visible = this.mS2text2_mc.visible = this.mS2text1_mc.visible = false;
            this.mWallPaintZoom.visible = false;
        }

        private void LayoutScene2()
        {
            // Index 0 puts the wall behind everything in the animation clip, including the black
            // cover, which is fully shown when this runs and hides the wall until it fades out.
            this.mAnimation_mc.addChildAt(this.mScene2_mc, 0);
            this.ScaleToWidthBase(this.mS2text1_mc);
            this.ScaleToWidthBase(this.mS2text2_mc);
            this.ScaleToWidthBase(this.mS2text3_mc);
            var pos = this.mAnimation_mc.globalToLocal(new Vector2(Screen.width / 2f, Screen.height / 2f));
            // Texts are spaced 1.5 of their own heights apart; with a height of 40 they sit at
            // centre - 60, centre and centre + 60.
            this.mS2text1_mc.y = pos.y - this.mS2text1_mc.height * 1.5f;
            this.mS2text2_mc.y = pos.y;
            this.mS2text3_mc.y = pos.y + this.mS2text3_mc.height * 1.5f;
            this.mS2text3_mc.x = this.mS2text2_mc.x = this.mS2text1_mc.x = pos.x;
        }

        private void ScaleToWidthBase(DisplayObject mc)
        {
            // Compares the stage's aspect ratio with a 1024x1536 reference and never enlarges. A
            // 750x1334 stage gives 0.732 / 0.868 ≈ 0.843, so the text shrinks; a stage wider than
            // 2:3 gives a value above 1, clamped to 1.
            var scale = (LayoutUtils.STAGE_W / 1024f) / (LayoutUtils.STAGE_H / 1536f);
            scale = scale > 1f ? 1f : scale;
            mc.scaleX = mc.scaleY = scale;
        }

        private void Complete(bool skipped)
        {
            if (this.mCompleteCallback != null)
            {
                this.mCompleteCallback(skipped);
            }
        }

        private void StartMovie()
        {
            // Both scene routines are built here, but their Func steps only act when the coroutine
            // reaches them.
            this.mMovieTask = Routine2.Serial(
                this.Scene1(),
                this.Scene2()
                );
            UnityUtils.StartCoroutine(this.mMovieTask);
        }

        private IEnumerator Scene1()
        {
            // Timeline: stop the BGM, wait 0.8 s, start the intro BGM, fade in text 1 with
            // narration and the splash zoom, swap it for texts 2 and 3, then fade them out while
            // the black cover fades in.
            return Routine2.Serial(
                    AssetOperationManager.WaitForOperation(AudioUtils.StopBGM()),
                    Routine2.Func(() =>
                    {
                        mS1text1_mc.visible = true;
                        mS1text1_mc.alpha = 0;
                    }),
                    Routine2.Wait(0.8f),
                    Routine2.Func(() =>
                    {
                        AudioUtils.PlayBGM("mus011");
                    }),
                    Routine2.Wait(0.2f),
                    this.FadeInText(mS1text1_mc, 0.6f),
                    Routine2.Func(() =>
                    {
                        AudioManager.PlayAudioEvent("na1");
                        mSplashView.ZoomInAnimation();
                    }),
                    Routine2.Wait(1.2f),
                    this.FadeOut(mS1text1_mc, 0.4f),
                    Routine2.Wait(0.2f),
                    this.FadeOut(mBlackRectBG_mc, 0.6f),
                    Routine2.Wait(0.4f),
                    this.FadeInText(mS1text2_mc, 0.6f),
                    Routine2.Func(() =>
                    {
                        AudioManager.PlayAudioEvent("na2");
                    }),
                    Routine2.Wait(1.0f),
                    this.FadeInText(mS1text3_mc, 0.6f),
                    Routine2.Wait(5.1f),
                    Routine2.Parallel(
                        this.FadeOut(mS1text2_mc, 0.7f),
                        this.FadeOut(mS1text3_mc, 0.7f),
                        this.FadeIn(mBlackRect_mc, 0.7f)
                        ),
                    Routine2.Func(() =>
                    {
                        // Runs after the black cover is fully shown: the splash view is removed
                        // and destroyed, and the INTRO_BG SWF is unloaded.
                        this.removeChild(mSplashView);
                        mSplashView.Destroy();
                        LinkageSWF.UnloadSwf(LinkageSWF.INTRO_BG, false);
                    })
                );
        }

        private IEnumerator Scene2()
        {
            // Captured by the closures below and set from the zoom clip's laid-out y once
            // AddScene2 and LayoutScene2 have run.
            float baseY = 0;
            return Routine2.Serial(
                    Routine2.Func(() =>
                    {
                        this.AddScene2();
                        this.LayoutScene2();
                        baseY = this.mWallPaintZoom.y;
                    }),
                    Routine2.Lazy(() =>
                    {
                        // Built inside Routine2.Lazy because mS2text*_mc, mWallPaint,
                        // mWallPaintZoom and baseY only hold their values after the step above has
                        // run; building it eagerly would capture nulls and a zero baseY.
                        return Routine2.Serial(
                                Routine2.Parallel(
                                        this.FadeOut(mBlackRect_mc, 0.7f),
                                        Tween.Create(0, -1416, 15.3f)
                                        .OnUpdate((float v) =>
                                        {
                                            // The wall scrolls from y 0 to -1416 over 15.3 s,
                                            // while this group's end time is set to 0.7 s, the
                                            // length of the black fade.
                                            mWallPaint.y = v;
                                        })
                                        .ToRoutine()
                                        ).EndTime(0.7f),
                                Routine2.Parallel(
                                        Routine2.Func(() =>
                                        {
                                            // Narration starts together with the first wall text
                                            // and a 13 s zoom of the wall from scale 1 to 1.2;
                                            // this group's end time is 0.3 s.
                                            AudioManager.PlayAudioEvent("na3");
                                        }),
                                        FadeInText(mS2text1_mc, 0.6f),
                                        Tween.Create(1, 1.2f, 13f)
                                        .OnUpdate((float v) =>
                                        {
                                            mWallPaint.scaleX = mWallPaint.scaleY = v;
                                        })
                                        .ToRoutine()
                                        ).EndTime(0.3f),
                                Routine2.Wait(2.5f),
                                this.FadeInText(mS2text2_mc, 0.6f),
                                Routine2.Wait(2.5f),
                                this.FadeInText(mS2text3_mc, 0.6f),
                                Routine2.Wait(4f),
                                Routine2.Parallel(
                                        this.FadeOut(mS2text1_mc, 0.4f),
                                        this.FadeOut(mS2text2_mc, 0.4f),
                                        this.FadeOut(mS2text3_mc, 0.4f)
                                        ).EndTime(0.1f),
                                Routine2.Parallel(
                                        this.FadeIn(mWallPaintZoom, 1.3f, Easing.easeInSine),
                                        Tween.Create(0.85f, 1f, 3f)
                                        .OnUpdate((float v) =>
                                        {
                                            // The zoom clip fades in over 1.3 s while growing from
                                            // 0.85 to 1 and sliding from baseY + 130 to baseY over
                                            // 3 s; the black cover starts at 1.5 s and is fully
                                            // shown at 3.2 s, after the group's 3 s end time.
                                            mWallPaintZoom.scaleX = mWallPaintZoom.scaleY = v;
                                        })
                                        .ToRoutine(),
                                        Tween.Create(baseY + 130, baseY, 3f)
                                        .OnUpdate((float v) =>
                                        {
                                            mWallPaintZoom.y = v;
                                        })
                                        .ToRoutine(),
                                        Routine2.Then(1.5f,
                                                this.FadeIn(mBlackRect_mc, 1.7f)
                                                )
                                        ).EndTime(3f),
                                Routine2.Func(() =>
                                {
                                    // Reached only when the full sequence plays without a skip.
                                    this.Complete(false);
                                })
                                );
                    })
                );
        }
        private IEnumerator FadeIn(DisplayObject mc, float duration = 0.6f, Easing ease = Easing.easeOutQuad)
        {
            return Routine2.Serial(
                    Routine2.Func(() =>
                    {
                        // Visibility and alpha are reset when this step runs, not when FadeIn is
                        // called, so the clip stays as it is until then.
                        mc.visible = true;
                        mc.alpha = 0;
                    }),
                    Tween.Create(0, 1, duration, 0, ease)
                    .OnUpdate((float v) =>
                    {
                        mc.alpha = v;
                    })
                    .ToRoutine()
                );
        }

        private IEnumerator FadeInText(DisplayObject mc, float duration = 0.6f, Easing ease = Easing.easeOutQuad)
        {
            float baseY = 0;
            return Routine2.Serial(
                    Routine2.Func(() =>
                    {
                        mc.visible = true;
                        mc.alpha = 0;
                        // baseY is read when the step starts, so layout set before that is kept.
                        // The text rises 5 units into place: at v = 0.5 it sits at baseY + 2.5.
                        baseY = mc.y;
                        mc.y += 5;
                    }),
                    Tween.Create(0, 1, duration, 0, ease)
                    .OnUpdate((float v) =>
                    {
                        mc.alpha = v;
                        mc.y = baseY + 5 * (1 - v);
                    })
                    .ToRoutine()
                );
        }

        private IEnumerator FadeOut(DisplayObject mc, float duration = 0.4f, Easing ease = Easing.easeOutQuad)
        {
            return Routine2.Serial(
                    Routine2.Func(() =>
                    {
                        // Alpha is forced to 1 first, so the fade always starts from fully shown;
                        // OnComplete hides the clip instead of leaving it drawn at alpha 0.
                        mc.visible = true;
                        mc.alpha = 1f;
                    }),
                    Tween.Create(1, 0, duration, 0, ease)
                    .OnUpdate((float v) =>
                    {
                        mc.alpha = v;
                    })
                    .OnComplete(() =>
                    {
                        mc.visible = false;
                    })
                    .ToRoutine()
                );
        }

        private void ToFullScreen(MovieClip mc)
        {
            // Scales the clip to 1.5 times its current scale and shifts it 50 units up and left; a
            // clip at (0, 0) with scale 1 ends at (-50, -50) with scale 1.5.
            mc.scaleX *= 1.5f;
            mc.scaleY *= 1.5f;
            mc.y -= 50f;
            mc.x -= 50f;
        }
    }
}
