/*
 * Shows a list of banners as an endless horizontal carousel clipped to one banner's size, with
 * arrows, page dots, swipe dragging and a timed auto-advance. mScrollCount is an unbounded page
 * counter: the scroll clip is tweened to minus mScrollCount times the width, and the dots show
 * that count wrapped to the banner count. With several banners, three BannerView instances are
 * recycled each frame by OnEnterFrame so the counter can run either way. With zero or one banner,
 * a single view is built and arrows, dots, timer, swipes and recycling are off.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main;
using BraleZo.ReversiD.Main.Helpers;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Main.Utils;
using BraleZo.ReversiD.Main.Views;
using BraleZo.ReversiD.UIControls;
using pumpkin.display;
using pumpkin.events;
using UnityEngine;

namespace BraleZo.ReversiD.Views
{
    public class SlideBannerView : AppDisplayObjectContainer
    {
        /// <summary>
        /// This is the number of BannerView instances built when more than one banner exists.
        /// </summary>
        private const int TOTAL_BANNER_VIEW = 3;

        private List<IBanner> BannerList { get; set; }
        private int BannerCount { get { return BannerList != null ? BannerList.Count : 0; } }

        /// <summary>
        /// Set by the first Destroy call, so any later call returns at once.
        /// </summary>
        private bool mDestroy;

        //	Actions
        private Action<IBanner> mBannerCallback;

        //  Swiping
        private bool mIsBannerSwiping;
        /// <summary>
        /// Holds the scroll clip's x at touch start; during a drag the clip sits at this value plus
        /// the finger offset.
        /// </summary>
        private float mSwipeBeganBannerX;

        //	Scroll
        private float mSlideInterval;
        /// <summary>
        /// Can be negative; Update shows how it maps to a page index.
        /// </summary>
        private int mScrollCount;
        private Vector2 mBannerSize;
        /// <summary>
        /// Kept ordered left to right by x; OnEnterFrame moves nodes between the two ends.
        /// </summary>
        private LinkedList<BannerView> mBannerViewList;
        /// <summary>
        /// The running auto-slide coroutine, replaced on each restart.
        /// </summary>
        private IEnumerator mAutoSlideTimer;

        //	Display hierarchy
        private MovieClip mBannerContainer_mc;			//	scrollRect
        /// <summary>
        /// A child of the clipped container; its x is what slides, and the banner views sit inside
        /// it.
        /// </summary>
        private MovieClip mBannerScroll_mc;
        private PageControl mPageControl_mc;

        private MovieClip mLeftArrow_mc;
        private MovieClip mRightArrow_mc;
        private UIShiftDownButton mLeftArrowButton;
        private UIShiftDownButton mRightArrowButton;

        public SlideBannerView(List<IBanner> bannerList, Vector2 bannerSize, float slideInterval, Action<IBanner> bannerCallback)
        {
            BannerList = bannerList;
            mBannerSize = bannerSize;
            mSlideInterval = slideInterval;
            mBannerCallback = bannerCallback;

            AddBanners();
            AddArrows();
            AddPageControl(true);

            StartAutoSlideTimer();

            // The handler is registered whatever the banner count; it returns early by itself when
            // there are fewer than two banners.
            MainScene.Instance.SwipeRecognizer.Register(OnSwipeEvent);

            // Recycling only matters when three views rotate through more than one banner.
            if (BannerCount > 1)
            {
                this.addEventListener(CEvent.ENTER_FRAME, OnEnterFrame);
            }
        }

        public override void Destroy()
        {
            if (mDestroy)
            {
                return;
            }

            mDestroy = true;

            this.removeEventListener(CEvent.ENTER_FRAME, OnEnterFrame);

            MainScene.Instance.SwipeRecognizer.Unregister(OnSwipeEvent);

            StopAutoSlideTimer();
            RemovePageControl();
            RemoveArrows();
            RemoveBanners();

            base.Destroy();
        }

        public void SetBackGround(Color color)
        {
			// Inserted at child index 0, so the coloured rectangle sits behind the banners, arrows
			// and dots, and is sized to one banner.
			MovieClip background_mc = LinkageSWF.CreateMovieClip(LinkageSWF.EMBED_ASSETS, "WhiteRectangle");
            background_mc.colorTransform = color;
            background_mc.width = mBannerSize.x;
            background_mc.height = mBannerSize.y;
			this.addChildAt(background_mc, 0);
        }

        private void OnEnterFrame(CEvent e)
        {
            float bannerWidth = mBannerSize.x;
            float topPosition = mBannerScroll_mc.x + mBannerViewList.First.Value.x;
            // bottomPosition is the right edge of the last view in this container's coordinates.
            // While it is left of the visible right edge, the first view is moved after the last
            // and given the banner that follows. Example: width 100, views at 0, 100 and 200,
            // scroll clip at -250. bottomPosition is 50, so the view at 0 moves to 300 and the
            // loop stops at 150.
            float bottomPosition = mBannerScroll_mc.x + mBannerViewList.Last.Value.x + bannerWidth;

            for (float x = bottomPosition; x < bannerWidth; x += bannerWidth)
            {
                BannerView topView = mBannerViewList.First.Value;
                BannerView bottomView = mBannerViewList.Last.Value;
                topView.x = bottomView.x + bannerWidth;

                mBannerViewList.RemoveFirst();
                mBannerViewList.AddLast(topView);
                topView.Update(NextBanner(bottomView.Banner));
            }

            // This is the mirror case. When the first view's left edge is right of 0, the last
            // view moves before it and gets the previous banner. Example: scroll clip at 50 with
            // views at 0, 100 and 200 gives topPosition 50. The view at 200 moves to -100, and
            // topPosition drops to -50.
            while (topPosition > 0)
            {
                BannerView topView = mBannerViewList.First.Value;
                BannerView bottomView = mBannerViewList.Last.Value;
                bottomView.x = topView.x - bannerWidth;

                mBannerViewList.RemoveLast();
                mBannerViewList.AddFirst(bottomView);
                bottomView.Update(PreviousBanner(topView.Banner));

                topPosition -= bannerWidth;
            }
        }

        private void StartAutoSlideTimer()
        {
            // A single banner never slides, so no coroutine is started.
            if (BannerCount <= 1)
            {
                return;
            }

            // Stopping first keeps at most one timer coroutine running.
            StopAutoSlideTimer();

            mAutoSlideTimer = AutoSlideImage();
            UnityUtils.StartCoroutine(mAutoSlideTimer);
        }

        private void StopAutoSlideTimer()
        {
            UnityUtils.StopCoroutine(mAutoSlideTimer);
        }

        private IEnumerator AutoSlideImage()
        {
            yield return new WaitForSeconds(mSlideInterval);
            // The timer fires once per start; Update restarts it, which keeps the carousel
            // advancing.
            Update(mScrollCount + 1);
        }

        private void Update(int count)
        {
            // Any programmatic move ends the current drag. The timer is restarted at the end, so
            // the interval counts from this move.
            mIsBannerSwiping = false;

            StopAutoSlideTimer();
            mScrollCount = count;

            //  Update page control
            if (mScrollCount >= 0)
            {
                // Non-negative counts map directly: with 3 banners, count 4 selects page 1.
                mPageControl_mc.SelectedIndex = mScrollCount % BannerCount;
            }
            else
            {
                // Negative counts wrap backwards: with 3 banners, -1 gives 3 - 1 = 2. -3 gives 3 -
                // 0 = 3, which the next line maps to 0.
                int index = BannerCount - (Math.Abs(mScrollCount) % BannerCount);
                mPageControl_mc.SelectedIndex = index < BannerCount ? index : 0;
            }

            // Page n sits at n times the width inside the scroll clip, so the clip is tweened to
            // minus that over 0.3 seconds to bring the page to the visible origin.
            float x = -GetBannerPositionAt(mScrollCount);
            MoveTo(mBannerScroll_mc, x, mBannerScroll_mc.y, 0.3f, 0, false, "easeOutExpo");

            UpdateArrows();

            StartAutoSlideTimer();
        }

        private float GetBannerPositionAt(int index)
        {
            return index * mBannerSize.x;
        }

        private void AddBanners()
        {
			mBannerContainer_mc = new MovieClip();
            this.addChild(mBannerContainer_mc);
            // The clip rectangle limits drawing to exactly one banner, hiding the neighbouring
            // views.
            mBannerContainer_mc.clipRect = new Rect(0, 0, mBannerSize.x, mBannerSize.y);

			mBannerScroll_mc = new MovieClip();
            mBannerContainer_mc.addChild(mBannerScroll_mc);

            // One view is built for zero or one banner, otherwise three.
            int count = BannerCount <= 1 ? 1 : TOTAL_BANNER_VIEW;
            IBanner banner = null;

            mBannerViewList = new LinkedList<BannerView>();

            for (int i = 0; i < count; i++)
            {
                BannerView bannerView = new BannerView(mBannerSize, delegate(IBanner selectedBanenr)
                {
                    mBannerCallback(selectedBanenr);
                });

                mBannerViewList.AddLast(bannerView);
                bannerView.x = GetBannerPositionAt(i);
                mBannerScroll_mc.addChild(bannerView);

                // Views take banners in list order while the list lasts. Extra views continue
                // cyclically through NextBanner, so with 2 banners the third view shows banner 0.
                // With no banners, the single view is updated with null.
                if (i < BannerCount)
                {
                    banner = BannerList[i];
                    bannerView.Update(banner);
                }
                else
                {
                    banner = NextBanner(banner);
                    bannerView.Update(banner);
                }
            }
        }

        private void RemoveBanners()
        {
            // Each view is destroyed and detached from the scroll clip before the list is cleared.
            mBannerViewList.ToList().ForEach(delegate(BannerView bannerView)
            {
                bannerView.Destroy();
                mBannerScroll_mc.removeChild(bannerView);

            });
            mBannerViewList.Clear();

            if (mBannerScroll_mc != null)
            {
                mBannerContainer_mc.removeChild(mBannerScroll_mc);
            }

            if (mBannerContainer_mc != null)
            {
                this.removeChild(mBannerContainer_mc);
            }
        }

        private void AddPageControl(bool pageControlEnabled)
        {
            mPageControl_mc = new PageControl(BannerCount);
            // The dots are centred under the banner area with a 9-unit gap. They are visible only
            // when requested and when there is more than one page.
            mPageControl_mc.x = (mBannerSize.x - mPageControl_mc.width) * 0.5f;
            mPageControl_mc.y = mBannerSize.y + 9;
            this.addChild(mPageControl_mc);
            mPageControl_mc.visible = pageControlEnabled;

            if (mPageControl_mc.visible)
            {
                mPageControl_mc.visible = BannerCount > 1;
            }
        }

        private void RemovePageControl()
        {
            if (mPageControl_mc != null)
            {
                this.removeChild(mPageControl_mc);
                mPageControl_mc.Destroy();
                mPageControl_mc = null;
            }
        }

        private void AddArrows()
        {
			mLeftArrow_mc = LinkageSWF.CreateMovieClip(LinkageSWF.MAIN_ASSETS, "ArrowLeft");
			mRightArrow_mc = LinkageSWF.CreateMovieClip(LinkageSWF.MAIN_ASSETS, "ArrowRight");

            // The arrows sit 30 units outside the left and right banner edges and are vertically
            // centred.
            int marginX = 30;
            mLeftArrow_mc.x = -marginX;
            mRightArrow_mc.x = mBannerSize.x + marginX;
            mLeftArrow_mc.y = mRightArrow_mc.y = mBannerSize.y * 0.5f;

            this.addChild(mLeftArrow_mc);
            this.addChild(mRightArrow_mc);

            Scale(mLeftArrow_mc, 0.9f);
            Scale(mRightArrow_mc, 0.9f);

            mLeftArrowButton = new UIShiftDownButton(mLeftArrow_mc, delegate(UIButton sender)
            {
                Prev();
            });
            mRightArrowButton = new UIShiftDownButton(mRightArrow_mc, delegate(UIButton sender)
            {
                Next();
            });

            UpdateArrows();
        }

        private void RemoveArrows()
        {
            if (mLeftArrowButton != null)
            {
                mLeftArrowButton.Destroy();
                mLeftArrowButton = null;
            }

            if (mRightArrowButton != null)
            {
                mRightArrowButton.Destroy();
                mRightArrowButton = null;
            }
        }

        private void UpdateArrows()
        {
            mLeftArrow_mc.visible = BannerCount > 1;
            mRightArrow_mc.visible = BannerCount > 1;
        }

        private void Next()
        {
            Update(mScrollCount + 1);
        }

        private void Prev()
        {
            Update(mScrollCount - 1);
        }

        private void PlaySwapeSE()
        {
            AudioManager.PlayAudioEvent("sfx_sys006");
        }

        private void OnSwipeEvent(object sender, SwipeGestureEventArgs args)
        {
            // Gestures are ignored while the main scene is busy or when there is nothing to slide.
            if (MainSceneHelper.Busy || BannerCount <= 1)
            {
                return;
            }

            bool shouldRollbackMove = false;

            switch (args.Type)
            {
                case GestureType.TOUCH_BEGAN:
                    {
                        SwipeRecognizer recognizer = (sender as SwipeRecognizer);
                        Vector2 touchBeganPosition = recognizer.TouchBaganPosition;
                        // Only touches that start on this view count as a banner swipe; the scroll
                        // position at that moment anchors the drag.
                        mIsBannerSwiping = base.hitTestPoint(touchBeganPosition.x, touchBeganPosition.y);
                        mSwipeBeganBannerX = mBannerScroll_mc.x;

                        if (mIsBannerSwiping)
                        {
                            StopAutoSlideTimer();
                        }
                        else
                        {
                            // A touch elsewhere snaps the banners back and restarts the timer
                            // further down.
                            shouldRollbackMove = true;
                        }
                    }
                    break;
                case GestureType.MOVING_FINGER:
                    {
                        if (!mIsBannerSwiping)
                        {
                            return;
                        }

                        // Removing any running tween stops it from fighting the drag; the clip
                        // then follows the finger offset from the touch start.
                        RemoveTweens(mBannerScroll_mc);
                        mBannerScroll_mc.x = args.Direction.x + mSwipeBeganBannerX;
                    }
                    break;
                case GestureType.SWIPE_TO_LEFT:
                    {
                        if (!mIsBannerSwiping)
                        {
                            return;
                        }

                        Next();
                    }
                    break;
                case GestureType.SWIPE_TO_RIGHT:
                    {
                        if (!mIsBannerSwiping)
                        {
                            return;
                        }

                        Prev();
                    }
                    break;
                default:
                    shouldRollbackMove = true;
                    break;
            }

            // Reached for a touch outside the view and for every gesture type not handled above.
            // It ends the drag, restarts the timer and tweens the clip back to the current page
            // over 0.2 seconds.
            if (shouldRollbackMove)
            {
                mIsBannerSwiping = false;

                StartAutoSlideTimer();
                MoveTo(mBannerScroll_mc, -GetBannerPositionAt(mScrollCount), 0, 0.2f, 0, false, "easeOutExpo");
            }
        }

        private IBanner NextBanner(IBanner banner)
        {
            if (BannerCount <= 1)
            {
                return banner;
            }

            // Banners are matched by reference, and a banner not in the list counts as index 0.
            // The last banner wraps to the first, and with one or no banners the argument is
            // returned unchanged.
            int currentIndex = 0;
            for (int i = 0; i < BannerCount; i++)
            {
                if (BannerList[i] == banner)
                {
                    currentIndex = i;
                    break;
                }
            }

            return currentIndex >= BannerCount - 1
                ? BannerList[0]
                : BannerList[currentIndex + 1];
        }

        private IBanner PreviousBanner(IBanner banner)
        {
            if (BannerCount <= 1)
            {
                return banner;
            }

            // Same lookup as NextBanner, but the first banner wraps to the last.
            int currentIndex = 0;
            for (int i = 0; i < BannerCount; i++)
            {
                if (BannerList[i] == banner)
                {
                    currentIndex = i;
                    break;
                }
            }

            return currentIndex <= 0
                ? BannerList[BannerCount - 1]
                : BannerList[currentIndex - 1];
        }
    }
}
