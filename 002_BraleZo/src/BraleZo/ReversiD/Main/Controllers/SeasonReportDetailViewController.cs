/*
 * Shows one class match season report. On Appear it locks the main scene and fetches the report
 * detail for the given season, but only if it is not already cached. It then unlocks and builds a
 * SeasonReportDetailView whose action pushes the ranking screen for the same report. Disappear and
 * Destroy both tear the view down, and a later Appear rebuilds it from the cached detail without
 * fetching again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using pumpkin.events;
using pumpkin.text;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Main.Views;
using BraleZo.ReversiD.Alerts;
using BraleZo.ReversiD.Main.Helpers;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Utils;

namespace BraleZo.ReversiD.Main.Controllers {
    public class SeasonReportDetailViewController : AppViewController
    {
        private ImmutableSeasonReportDetailModel mSeasonReportDetail;
        private SeasonReportDetailView mDetailView_mc;
        private ISeasonReport mSeasonReport;

        public SeasonReportDetailViewController (pumpkin.display.DisplayObjectContainer container, ISeasonReport seasonReport) : base (container)
        {
            Content = Content.CLASS_MATCH_SEASON_REPORT;
            Title = "シーズンレポート";
            mSeasonReport = seasonReport;
        }

        public override void Appear (bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
        {
            base.Appear (animated, destinationContent, navigationOptions);
            StartAppearTask();
        }

        public override void Disappear (bool animated)
        {
            base.Disappear (animated);
            RemoveDetailView();
        }

        public override void Destroy()
        {
            RemoveDetailView();
            base.Destroy ();            
        }

	    public override NavigationBarStyle PreferredNavigationBarStyle ()
		{
			return NavigationBarStyle.BLUE;
		}

        public override bool ProfileHeaderHidden()
        {
            return false;
        }

        public override NavigationBarTitleIcon PreferredNavigationBarTitleIcon()
        {
            return NavigationBarTitleIcon.CLASS_MATCH;
        }

        private void StartAppearTask()
        {
            // The scene stays locked until the detail arrives. The error path also unlocks, so the
            // lock is not left on when the request fails.
            MainScene.Instance.Lock(true);
            mAppearTask = Routine.Serial(RetrieveReportDetail(), Routine.Func(() => {
                MainScene.Instance.Unlock();
                AddDetailView();
            }));
            UnityUtils.StartCoroutine(mAppearTask);
        }

        private void AddDetailView()
        {
            mDetailView_mc = new SeasonReportDetailView(mSeasonReportDetail,
                () => {
                    PushRankingViewController ();
                }
            );
            mView_mc.addChild(mDetailView_mc);
        }

        private void RemoveDetailView()
        {
            // The null check lets both Disappear and Destroy call this; the view is destroyed
            // before it is detached.
            if (mDetailView_mc != null) {
                mDetailView_mc.Destroy ();
                mView_mc.removeChild (mDetailView_mc);
                mDetailView_mc = null;
            }
        }

        private void PushRankingViewController()
        {
            // Passes the same report so the ranking shows its season.
            var viewController = new ClassMatchRankingViewController(mContainer_mc, mSeasonReport);
            NavigationController.PushViewController (viewController);
        }

        private IEnumerator RetrieveReportDetail()
        {
            // A cached detail skips the request, so reappearing after Disappear does not fetch
            // again.
            if (mSeasonReportDetail != null) {
                yield break;
            }

            var api = new ClassMatchSeasonReportDetailAPI (UserManager.Instance.Session);
            api.RegisterCallback ((sender, detail) => {
                mSeasonReportDetail = detail;
            }, (sender, apiError) => {
                MainScene.Instance.Unlock();
                AlertsFactory.CreateAPIError (CameraHelper.AlertLayer, apiError,
                    (alert, index) => {
                        NavigationController.PopViewController();
                    },
                "閉じる");
            });
            api.Send (mSeasonReport.Season);

            // Waits on the detail itself rather than a flag. On an API error it stays null, so the
            // loop keeps yielding while the alert's button pops this controller.
            while (mSeasonReportDetail == null) {
                yield return null;
            }
        }
    }
}
