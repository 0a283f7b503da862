/*
 * Builds an animated splash backdrop of a background, three floating islands and three drifting
 * clouds, all read from one linked asset. The constructor finds the child clips by name, sizes
 * them and starts six endless coroutines. Each island eases out to a fixed point and back, then
 * starts a fresh pass. Each cloud moves a fixed step per frame and jumps back to its start point
 * once it passes its end point. Destroy stops every stored coroutine handle, and callers can also
 * shift the scene up or run a single zoom-in.
 */
using UnityEngine;
using UnityEngine.UI;

using pumpkin;
using pumpkin.display;
using pumpkin.events;
using Ixdalor;
using System;
using System.Collections;
using System.Collections.Generic;
using BraleZo.ReversiD;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Prefs;
using BraleZo.ReversiD.UIControls;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;

namespace BraleZo.ReversiD.Login.Views
{
    /// <summary>
    /// Starts hidden at alpha 0 and fades itself in from the constructor. All animation handles
    /// live in fields so that Destroy can stop them.
    /// </summary>
    public class SplashImageView : AppDisplayObjectContainer
    {
        //===========================================================================
        //    Constants.
        //===========================================================================
        private const float MainMoveX   = 3f;
        /// <summary>
        /// The Move values are the absolute x and y each island travels to, not offsets from where
        /// it starts. Each duration covers one direction only, so the main island takes 30 to go
        /// out and back.
        /// </summary>
        private const float MainMoveY   = -15f;
        private const float MainDuration = 15f;
        private const float LeftMoveX   = -230f;
        private const float LeftMoveY   = -293f;
        private const float LeftDuration = 10;
        private const float RightMoveX  = 335f;
        private const float RightMoveY  = 207f;
        private const float RightDuration = 11;

        //===========================================================================
        //    Variables.
        //===========================================================================
        private MovieClip mBg_mc;
        /// <summary>
        /// Parent of the three islands. Layout and ZoomInAnimation scale and place this container,
        /// not the islands one by one.
        /// </summary>
        private MovieClip mIslandContainer_mc;
        private MovieClip mIslandMain_mc;
        private MovieClip mIslandLeft_mc;
        private MovieClip mIslandRight_mc;
        /// <summary>
        /// The back container holds the small cloud and the front container holds the medium and
        /// large clouds. Both are placed and scaled the same way as the island container.
        /// </summary>
        private MovieClip mCloudContainerBack_mc;
        private MovieClip mCloudContainerFront_mc;
        private MovieClip mCloud_s_mc;
        private MovieClip mCloud_m_mc;
        private MovieClip mCloud_l_mc;

        /// <summary>
        /// The floating handles are replaced on every pass of FloatingIsland. The other handles are
        /// set once.
        /// </summary>
        private Coroutine FloatingCoroutineMain = null;
        private Coroutine FloatingCoroutineLeft = null;
        private Coroutine FloatingCoroutineRight = null;
        private Coroutine MoveCloudSCotoutine = null;
        private Coroutine MoveCloudMCotoutine = null;
        private Coroutine MoveCloudLCotoutine = null;
        private Coroutine ZoomAnimationCotoutine = null;

        //===========================================================================
        //    Constructor & Destructor.
        //===========================================================================
        public SplashImageView()
        {
            alpha = 0;

            // Layout reads the clips that AddChildren stores, so the order of these two calls
            // matters.
            AddChildren();
            Layout();

            FadeIn(this, 0.3f, 0.3f, false, "linear");
            
            // Each island floats between its current asset position and its constant target.
            FloatingCoroutineMain = FloatingIsland(mIslandMain_mc, MainMoveX, MainMoveY, MainDuration);
            FloatingCoroutineLeft = FloatingIsland(mIslandLeft_mc, LeftMoveX, LeftMoveY, LeftDuration);
            FloatingCoroutineRight = FloatingIsland(mIslandRight_mc, RightMoveX, RightMoveY, RightDuration);
            // Arguments are end x, end y, start x, start y, then duration. Clouds begin wherever
            // the asset places them and use the start point only after their first wrap.
            MoveCloudSCotoutine = MoveCloud(mCloud_s_mc, -2267f, -984f, 1238f, 37f, 280f);
            MoveCloudMCotoutine = MoveCloud(mCloud_m_mc, 589f, 626f, -4528f, -529f, 170);
            MoveCloudLCotoutine = MoveCloud(mCloud_l_mc, -226f, 828f, -7966, -1307, 100);
        }

        public override void Destroy()
        {
            // Each restart in FloatingIsland stores its new coroutine handle in these fields, so
            // they always point at the current pass of each floating loop.
            UnityUtils.StopCoroutine(FloatingCoroutineMain);
            UnityUtils.StopCoroutine(FloatingCoroutineLeft);
            UnityUtils.StopCoroutine(FloatingCoroutineRight);
            UnityUtils.StopCoroutine(MoveCloudSCotoutine);
            UnityUtils.StopCoroutine(MoveCloudMCotoutine);
            UnityUtils.StopCoroutine(MoveCloudLCotoutine);
            UnityUtils.StopCoroutine(ZoomAnimationCotoutine);

            mBg_mc = null;
            mIslandContainer_mc = null;
            mIslandMain_mc = null;
            mIslandLeft_mc = null;
            mIslandRight_mc = null;

            base.Destroy();
        }

        //===========================================================================
        //    Overwrites.
        //===========================================================================
        public void MoveForRotationBanner(float toHeight, float time = 0.6f)
        {
            // Each layer moves up by half the given height with the same easing. For a height of
            // 100, every layer's y drops by 50, so the whole scene keeps its layout.
            MoveTo(mBg_mc, mBg_mc.x, mBg_mc.y - toHeight * 0.5f, time, 0f, false, "easeOutExpo");
            MoveTo(mIslandContainer_mc, mIslandContainer_mc.x, mIslandContainer_mc.y - toHeight * 0.5f, time, 0f, false, "easeOutExpo");
            MoveTo(mCloudContainerBack_mc, mCloudContainerBack_mc.x, mCloudContainerBack_mc.y - toHeight * 0.5f, time, 0f, false, "easeOutExpo");
            MoveTo(mCloudContainerFront_mc, mCloudContainerFront_mc.x, mCloudContainerFront_mc.y - toHeight * 0.5f, time, 0f, false, "easeOutExpo");
        }

        public void ZoomInAnimation()
        {
            // The zoom ends at the background's current scale. The background itself is never
            // rescaled here; only the containers grow to match it.
            float mainScale = mBg_mc.scaleX;
            ZoomAnimationCotoutine = UnityUtils.StartCoroutine(
                Routine2.Serial(
                    Routine2.Func(() => {
                        // Snaps the three containers down to 70% first, so the tween below starts
                        // with no visible jump.
                        mIslandContainer_mc.scaleX = mIslandContainer_mc.scaleY = mCloudContainerFront_mc.scaleX = mCloudContainerFront_mc.scaleY = mCloudContainerBack_mc.scaleX = mCloudContainerBack_mc.scaleY = mBg_mc.scaleX * 0.7f;
                    }),
                    Tween.Create(mBg_mc.scaleX * 0.7f, mainScale, RightDuration, 0.0f, Easing.linear).OnUpdate((float v) =>
                    {
                        // The null checks skip a container that Destroy has already cleared.
                        if (mIslandContainer_mc != null) { mIslandContainer_mc.scaleX = mIslandContainer_mc.scaleY = v; }
                        if (mCloudContainerFront_mc != null) { mCloudContainerFront_mc.scaleX = mCloudContainerFront_mc.scaleY = v; }
                        if (mCloudContainerBack_mc != null) { mCloudContainerBack_mc.scaleX = mCloudContainerBack_mc.scaleY = v; }
                    }).ToRoutine()
            ));
        }

        //===========================================================================
        //    Override Functions.
        //===========================================================================
        protected override void Layout()
        {
            base.Layout();
            // Fits the background to the stage height, then copies its scale to the containers so
            // islands and clouds keep their place relative to the background art.
            LayoutUtils.FitToStageHeight(mBg_mc);
            mIslandContainer_mc.scaleX = mIslandContainer_mc.scaleY = mCloudContainerBack_mc.scaleX = mCloudContainerBack_mc.scaleY = mCloudContainerFront_mc.scaleX = mCloudContainerFront_mc.scaleY = mBg_mc.scaleX;

            mBg_mc.x = LayoutUtils.STAGE_W * 0.5f;
            mBg_mc.y = LayoutUtils.STAGE_H * 0.5f;

            mIslandContainer_mc.x = LayoutUtils.STAGE_W * 0.5f;
            mIslandContainer_mc.y = LayoutUtils.STAGE_H * 0.5f;

            // The cloud containers share the island container's centre, so all layers line up
            // under one origin.
            mCloudContainerBack_mc.x = mIslandContainer_mc.x;
            mCloudContainerBack_mc.y = mIslandContainer_mc.y;
            mCloudContainerFront_mc.x = mIslandContainer_mc.x;
            mCloudContainerFront_mc.y = mIslandContainer_mc.y;
        }

        private void AddChildren()
        {
            // Every later lookup reads from the asset this call adds, so it must run first.
            AddAsset(LinkageSWF.CreateMovieClip(LinkageSWF.INTRO_BG, "SplashImageView"));

            mBg_mc = AsMovieClip(mAsset_mc, "bg_mc");
            
            mIslandContainer_mc = AsMovieClip(mAsset_mc, "container");
            mIslandMain_mc = AsMovieClip(mIslandContainer_mc, "island_main");
            mIslandLeft_mc = AsMovieClip(mIslandContainer_mc, "island_left");
            mIslandRight_mc = AsMovieClip(mIslandContainer_mc, "island_right");
            
            mCloudContainerBack_mc = AsMovieClip(mAsset_mc, "cloud_container_back");
            mCloudContainerFront_mc = AsMovieClip(mAsset_mc, "cloud_container_front");

            mCloud_s_mc = AsMovieClip(mCloudContainerBack_mc, "cloud_s");
            mCloud_m_mc = AsMovieClip(mCloudContainerFront_mc, "cloud_m");
            mCloud_l_mc = AsMovieClip(mCloudContainerFront_mc, "cloud_l");
        }

        private Coroutine FloatingIsland(MovieClip mc, float toX, float toY, float duration)
        {
            // The start point is read again on every pass. A pass ends where it began, so the loop
            // stays anchored.
            float fromX = mc.x;
            float fromY = mc.y;
            // Runs the x and y tweens together, out and then back with easeInOutSine, and finally
            // starts the next pass.
            return UnityUtils.StartCoroutine(
                Routine2.Serial(
                    Routine2.Parallel(
                        Tween.Create(fromX, toX, duration, 0.0f, Easing.easeInOutSine).OnUpdate((float v) =>
                        {
                            mc.x = v;
                        }).ToRoutine(),
                        Tween.Create(fromY, toY, duration, 0.0f, Easing.easeInOutSine).OnUpdate((float v) =>
                        {
                            mc.y = v;
                        }).ToRoutine()),
                   Routine2.Parallel(
                        Tween.Create(toX, fromX, duration, 0.0f, Easing.easeInOutSine).OnUpdate((float v) =>
                        {
                            mc.x = v;
                        }).ToRoutine(),
                        Tween.Create(toY, fromY, duration, 0.0f, Easing.easeInOutSine).OnUpdate((float v) =>
                        {
                            mc.y = v;
                        }).ToRoutine()),
                    Routine2.Func(() =>
                    {
                        // Each new pass stores its handle in the field that matches the clip, so
                        // Destroy can stop the pass that is running now.
                        Coroutine next = FloatingIsland(mc, toX, toY, duration);
                        if (mc == mIslandMain_mc) { FloatingCoroutineMain = next; }
                        else if (mc == mIslandLeft_mc) { FloatingCoroutineLeft = next; }
                        else if (mc == mIslandRight_mc) { FloatingCoroutineRight = next; }
                })

            ));
        }

        /// <summary>
        /// Wraps the endless iterator below in a coroutine and returns the handle for Destroy.
        /// </summary>
        private Coroutine MoveCloud(MovieClip mc, float toX, float toY, float fromX, float fromY, float duration)
        {
            return UnityUtils.StartCoroutine(_MoveCloud(mc, toX, toY, fromX, fromY, duration));
        }

        private IEnumerator _MoveCloud(MovieClip mc, float toX, float toY, float fromX, float fromY, float duration)
        {
            //-----------------------------
            // Speed
            //-----------------------------
            float speedX = (toX - fromX) / duration / 60;
            // The step is per yielded frame, assuming 60 frames per second. For the small cloud,
            // (-2267 - 1238) / 280 / 60 ≈ -0.209 per frame, so one crossing takes about 280
            // seconds at 60 fps and changes with the frame rate. A duration of zero gives an
            // infinite or NaN step.
            float speedY = (toY - fromY) / duration / 60;

            while (true)
            {
                //-----------------------------
                // Move to
                //-----------------------------
                mc.x = mc.x + speedX;
                // Moves by a fixed amount each frame, not by elapsed time.
                mc.y = mc.y + speedY;

                //---------------------
                // Check to over move
                //---------------------
                if ((speedX > 0f && toX - mc.x < 0f) ||
                    (speedX < 0f && toX - mc.x > 0f))
                {
                    // Only x is tested for overshoot. When the end point has passed in the
                    // direction of travel, both x and y jump back to the start. If start x equals
                    // end x, the step is zero and the cloud never wraps.
                    mc.x = fromX;
                    mc.y = fromY;
                }

                // Waits one frame, and the loop runs until its coroutine is stopped.
                yield return null;
            }


        }


    }
}
