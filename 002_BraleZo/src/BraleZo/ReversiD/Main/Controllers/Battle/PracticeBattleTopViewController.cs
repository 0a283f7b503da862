/*
 * Shows the practice battle top screen: a scrollable practice view with campaign messages and,
 * when campaign banners exist, a footer banner strip. Every appearance starts a short delayed task
 * that unlocks the scene, connects PvP and rebuilds the views. If the navigation options name a
 * ready type, it jumps straight into that practice battle. Views are torn down on each
 * disappearance and rebuilt on the next appearance, so the controller holds no view state between
 * showings.
 */
namespace BraleZo.ReversiD.Main.Controllers.Battle
{
    using BraleZo.ReversiD.Alerts;
    using BraleZo.ReversiD.Common;
    using BraleZo.ReversiD.Main.Helpers;
    using BraleZo.ReversiD.Main.Models;
    using BraleZo.ReversiD.Main.Views;
    using BraleZo.ReversiD.Utils;
    using BraleZo.ReversiD.Views;
    using pumpkin.display;
    using pumpkin.events;
    using System;
    using System.Collections;
    using UnityEngine;

    using System.Collections.Generic;

    public class PracticeBattleTopViewController : AppViewController
    {
        public PracticeBattleTopViewController(DisplayObjectContainer container, VsPlayerModel vsPlayerModel) : base(container)
        {
            base.Content = Content.PRACTICE_BATTLE_TOP;
            base.Title = "練習バトル";
            this.mVsPlayerModel = vsPlayerModel;
        }

        public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
        {
            base.Appear(animated, destinationContent, navigationOptions);
            this.StartAppearTask();
        }

        public override void Disappear(bool animated)
        {
            base.Disappear(animated);
            // Views are removed after the base call, then rebuilt from scratch by the next Appear.
            this.RemoveViews();
        }

        private void AddFooterBanner()
        {
            List<BraleZo.ReversiD.Main.Models.IBanner> bannerList = this.mVsPlayerModel.GetPvPCampaignBannerList();
            // With no banners no footer is created, and AddViews then leaves the scroll area at
            // full height.
            if (bannerList.Count > 0)
            {
                this.mBannerFooter_mc = new BannerFooterView(bannerList, delegate (BraleZo.ReversiD.Main.Models.IBanner banner) {
                    this.PresentModalWebViewController(CameraHelper.ModalLayer, Content.WEBVIEW, banner.WebUrl, null);
                });
                this.mView_mc.addChild(this.mBannerFooter_mc);
            }
        }

        private void AddPracticeView()
        {
            List<string> campaignMessageList = this.mVsPlayerModel.GetPvPCampaignMessageList();
            // The practice view is not added to the display list here; AddViews places it inside
            // the scroll container.
            this.mPracticeBattleView_mc = new PracticeBattleTopView(campaignMessageList, delegate (PvPReadyType readyType) {
                this.MoveToPvPReady(readyType);
            });
        }

        private void AddViews()
        {
            // Clearing first keeps repeated calls from stacking duplicate containers and banners.
            this.RemoveViews();
            this.AddPracticeView();
            this.AddFooterBanner();
            Rect contentMargin = LayoutUtils.RECT_EXCLUDE_PROFILE_HEADER_NAV_BAR;
            if (this.mBannerFooter_mc != null)
            {
                // The footer is built before the scroll area is sized, so its height comes off the
                // content. For example, a 100-unit-high banner makes the scroll area 100 units
                // shorter.
                contentMargin.height -= this.mBannerFooter_mc.BaseHeight;
            }
            this.mScrollContainer_mc = new ScrollContainerView(LayoutUtils.CONTENT_TOP_MARGIN, contentMargin);
            Vector2 contentSize = new Vector2(this.mPracticeBattleView_mc.width, this.mPracticeBattleView_mc.height);
            this.mScrollContainer_mc.Build(this.mPracticeBattleView_mc, contentSize);
            // Index 0 puts the scroll container beneath the footer banner in drawing order.
            this.mView_mc.addChildAt(this.mScrollContainer_mc, 0);
        }

        public override void Destroy()
        {
            this.RemoveViews();
            base.Destroy();
        }

        public override NavigationBarStyle PreferredNavigationBarStyle()
        {
            return NavigationBarStyle.GREEN;
        }

        public override NavigationBarTitleIcon PreferredNavigationBarTitleIcon()
        {
            return NavigationBarTitleIcon.PRACTICE;
        }

        public override bool ProfileHeaderHidden()
        {
            return false;
        }

        private void RemoveFooterBanner()
        {
            if (this.mBannerFooter_mc != null)
            {
                this.mView_mc.removeChild(this.mBannerFooter_mc);
                this.mBannerFooter_mc.Destroy();
                this.mBannerFooter_mc = null;
            }
        }

        private void RemovePracticeView()
        {
            if (this.mPracticeBattleView_mc != null)
            {
                this.mPracticeBattleView_mc.Destroy();
                this.mPracticeBattleView_mc = null;
            }
        }

        private void RemoveViews()
        {
            // The practice view lives inside the scroll container, so it is destroyed only when
            // that container exists.
            if (this.mScrollContainer_mc != null)
            {
                this.RemovePracticeView();
                this.mScrollContainer_mc.Destroy();
                this.mView_mc.removeChild(this.mScrollContainer_mc);
                this.mScrollContainer_mc = null;
            }
            this.RemoveFooterBanner();
        }

        private void MoveToPvPReady(PvPReadyType type)
        {
            // The options are cleared before the type check, so a ready type carried in them is
            // dropped even when the type is rejected.
            this.CurrentNavigationOptions = null;
            // Only practice types are accepted; any other type is logged and nothing starts.
            if (PvPReadyHelper.IsPracticeBattle(type) == false)
            {
                UnityEngine.Debug.LogError("Invalid pvp type: " + type);
            }
            else
            {
                // Stamina is passed as 0, and the practice battle starts only when the check
                // reports NONE.
                base.CheckCanPlayBattle(0, delegate (BattleDisableReason reason) {
                    if (reason == BattleDisableReason.NONE)
                    {
                        PvPReadyHelper.StartPracticeBattle(type);
                    }
                });
            }
        }

        private void StartAppearTask()
        {
            // Any earlier appear task is stopped first, so two overlapping appearances do not both
            // build views.
            this.StopAppearTask();
            MainScene.Instance.Lock(true);
            this.mAppearTask = Routine.Serial(new IEnumerator[] { Routine.Wait(0.1f), Routine.Func(delegate {
                MainScene.Instance.Unlock();
                this.ConnectPvP();
                this.AddViews();
                // A ready type in the navigation options skips the menu and goes directly into
                // that practice battle after the views are built.
                if (base.CurrentNavigationOptions.PvPReadyType != PvPReadyType.UNKNOWN)
                {
                    this.MoveToPvPReady(base.CurrentNavigationOptions.PvPReadyType);
                }
            }) });
            UnityUtils.StartCoroutine(this.mAppearTask);
        }

        private VsPlayerModel mVsPlayerModel;
        private PracticeBattleTopView mPracticeBattleView_mc;
        private BannerFooterView mBannerFooter_mc;
        private ScrollContainerView mScrollContainer_mc;
    }
}
