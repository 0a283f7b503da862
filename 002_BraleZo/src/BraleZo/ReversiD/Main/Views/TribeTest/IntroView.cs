/*
 * Plays the tribe test intro: nine characters, a full-screen shadow and a title fade and scale in,
 * then the view fades out and calls the completion callback. The sequence starts in the
 * constructor. After the title's fade-in finishes, a 2.5 second timer ends it, or a tap anywhere
 * on the view ends it early. Complete clears mCompleteCallback, so its exit animation and callback
 * run at most once, and a later timer call does nothing.
 */
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.UIControls;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;
using pumpkin.display;
using System;

namespace BraleZo.ReversiD.Main.Views.TribeTest
{
    public class IntroView : AppDisplayObjectContainer
    {
        /// <summary>
        /// Number of chara_N_mc clips in the background, numbered from 1.
        /// </summary>
        private const int TOTAL_CHARACTERS = 9;
        private Action mCompleteCallback;
        private UIButton mSkipButton;
        private MovieClip mBg_mc;
        private BackgroundView mBlackBg_mc;
        private MovieClip mShadow_mc;
        private MovieClip mTitle_mc;

        public IntroView(Action completeCallback)
        {
            mCompleteCallback = completeCallback;

            AddChildren();
            Layout();
            StartAnimation();
        }

        public override void Destroy()
        {
            mSkipButton.Destroy();
            mBlackBg_mc.Destroy();
            base.Destroy();
        }

        protected override void Layout()
        {
            base.Layout();
            // The background is fitted to the stage height and then centered horizontally.
            LayoutUtils.FitToStageHeight(mBg_mc);
            mBg_mc.x = (LayoutUtils.STAGE_W - mBg_mc.width) * 0.5f;
            mShadow_mc.width = LayoutUtils.STAGE_W;
            mShadow_mc.height = LayoutUtils.STAGE_H;
            Scale(mTitle_mc, LayoutUtils.MIN_SCALE);
            mTitle_mc.x = LayoutUtils.STAGE_W * 0.5f;
            mTitle_mc.y = LayoutUtils.STAGE_H * 0.5f;
        }

        private void AddChildren()
        {
            AddAsset(LinkageSWF.CreateMovieClip(LinkageSWF.TRIBE_TEST, "IntroView"));
            mBg_mc = AsMovieClip(mAsset_mc, "bg_mc");
            // Inserted at index 0 so the black backdrop sits behind every asset clip.
            mBlackBg_mc = new BackgroundView(1);
            mAsset_mc.addChildAt(mBlackBg_mc, 0);
            mTitle_mc = AsMovieClip(mAsset_mc, "title_mc");
            mShadow_mc = AsMovieClip(mAsset_mc, "shadow_mc");
            mShadow_mc.alpha = 0;
            mTitle_mc.alpha = 0;
            alpha = 0;

            // The button wraps the view itself, so a tap anywhere skips the intro.
            mSkipButton = new UIButton(this, (sender) =>
            {
                Complete();
            });
            mSkipButton.PressedColor = UnityEngine.Color.white;
            mSkipButton.DisabledColor = UnityEngine.Color.white;
        }

        private void StartAnimation()
        {
            AudioManager.PlayAudioEvent("sfx_me004");
            ShowCharacters();
            FadeIn(mShadow_mc, 0.1f, 1.2f, false, "linear");
            // Captures the scale Layout gave the title, then shrinks it to 0 so it can grow back
            // to that size.
            float originalScale = mTitle_mc.scaleX;
            float titleDelay = 1.6f;
            Scale(mTitle_mc, 0);
            ScaleTo(mTitle_mc, originalScale, 0.3f, titleDelay, false, "easeOutElastic");
            // The timer starts only after the title's 1.6 s delay and 0.2 s fade, so without a
            // skip the intro ends about 4.3 s after it starts.
            FadeIn(mTitle_mc, 0.2f, titleDelay, false, "linear").OnComplete(() =>
            {
                Timer.SetTimeout(2500, () =>
                {
                    Complete();
                });
            });
        }

        private void ShowCharacters()
        {
            for (int i = 1; i <= TOTAL_CHARACTERS; ++i)
            {
                MovieClip chara_mc = AsMovieClip(mBg_mc, "chara_" + i + "_mc") ;
                chara_mc.alpha = 0;
                // Staggered starts: character 1 begins at 0.16 s and character 9 at 0.64 s.
                FadeIn(chara_mc, 0.3f, i * 0.06f + 0.1f, false, "linear");
            }
        }

        private void HideCharacters()
        {
            for (int i = TOTAL_CHARACTERS; i >= 1; --i)
            {
                MovieClip chara_mc = AsMovieClip(mBg_mc, "chara_" + i + "_mc");
                // Hides in reverse order: character 9 starts at once and character 1 after 0.4 s.
                FadeOut(chara_mc, 0.2f, (TOTAL_CHARACTERS - i) * 0.05f, false, "linear");
            }
        }

        private void Complete()
        {
            if (mCompleteCallback != null)
            {
                // The callback is copied to a local because the field is nulled before the
                // fade-out completes.
                Action complete = mCompleteCallback;
                // Stops the shadow tween so it does not fight the exit animation.
                RemoveTweens(mShadow_mc);
                ScaleTo(mTitle_mc, 0, 0.2f, 0f, true, "easeInOutExpo");
                FadeOut(mTitle_mc, 0.1f, 0f, false, "linear");
                HideCharacters();
                // Going by the argument order used with titleDelay, the view's own fade has a 1
                // second delay, which lets the character and title exits play first.
                FadeOut(this, 0.1f, 1, false, "linear").OnComplete(() =>
                {
                    complete();
                });
                // Disables the skip button so taps during the exit animation are ignored.
                mSkipButton.Enabled = false;
            }
            mCompleteCallback = null;
        }
    }
}
