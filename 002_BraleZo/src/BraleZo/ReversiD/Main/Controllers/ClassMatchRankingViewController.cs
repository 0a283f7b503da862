/*
 * Shows the class match ranking for one season, given as a report at construction, with two tabs:
 * tab 0 requests the "top" ranking and any other tab requests "friend". Appear loads the ranking
 * SWF, fetches the top ranking, then adds the tabs and the list. Switching tabs clears the cached
 * list, refetches it and refreshes the views. Cells read their row from mRankingList by index, and
 * tapping a cell opens that entry's leader card detail.
 */
using System.Collections;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Main.Views;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;
using pumpkin.display;
using pumpkin.events;
using UnityEngine;

namespace BraleZo.ReversiD.Main.Controllers
{
    public class ClassMatchRankingViewController : RankingBaseViewController
    {
        private ISeasonReport mSeasonReport;
        /// <summary>
        /// Null means not fetched; RetrieveRanking returns at once when it is non-null, so
        /// OnSelectTab clears it to force a new request.
        /// </summary>
        private ImmutableClassMatchRankingListModel mRankingList;
        private ListView<RankingClassMatchCell> mRankingList_mc;

        public ClassMatchRankingViewController(DisplayObjectContainer container, ISeasonReport seasonReport) : base(container)
        {
            mSeasonReport = seasonReport;
        }

        public override NavigationBarStyle PreferredNavigationBarStyle()
        {
            return NavigationBarStyle.BLUE;
        }

        public override NavigationBarTitleIcon PreferredNavigationBarTitleIcon()
        {
            return NavigationBarTitleIcon.CLASS_MATCH;
        }

        public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
        {
            base.Appear(animated, destinationContent, navigationOptions);

            StartAppearTask();
        }

        public override void Disappear(bool animated)
        {
            base.Disappear(animated);

            RemoveRankingView();
        }

        protected override void RemoveRankingView()
        {
            if (mRankingList_mc != null)
            {
                mRankingList_mc.Destroy();
                mView_mc.removeChild(mRankingList_mc);
                mRankingList_mc = null;
            }
        }

        protected override void AddRankingView()
        {
            // Clearing first keeps only one list view in mView_mc when this runs again.
            RemoveRankingView();

            mRankingList_mc = new ListView<RankingClassMatchCell>(
                LinkageSWF.CreateMovieClip(LinkageSWF.BATTLE_COMMON, "TextEmptyRanking"),
                CreateRankingCell,
                UpdateRankingCell);
            mRankingList_mc.UpdateTableRect(mRankingRect, 0, 35, 30, 0);
            // The cell count comes from the fetched list, so this must run after RetrieveRanking
            // has completed.
            mRankingList_mc.UpdateCellCount(mRankingList.Count);
            mRankingList_mc.MaskEnabled = true;
            mView_mc.addChildAt(mRankingList_mc, 0);
        }

        protected override void OnSelectTab(TabView tabView, int newIndex)
        {
            // Clearing the cached list makes RetrieveRanking send a new request for the chosen
            // tab.
            mRankingList = null;
            MainScene.Instance.Lock();

            mAppearTask = Routine.Serial(
                RetrieveRanking((newIndex == 0) ? "top" : "friend"),
                Routine.Func(() =>
                {
                    MainScene.Instance.Unlock();
                    RefreshViews();
                }));
            UnityUtils.StartCoroutine(mAppearTask);
        }

        private void StartAppearTask()
        {
            MainScene.Instance.Lock();
            mAppearTask = Routine.Serial(
                LoadSwfBundles(new[] { LinkageSWF.CLASSMATCH_RANKING }),
                RetrieveRanking("top"),
                Routine.Func(() =>
                {
                    MainScene.Instance.Unlock();
                    AddViews();
                }));

            UnityUtils.StartCoroutine(mAppearTask);
        }

        private IEnumerator RetrieveRanking(string type)
        {
            if (mRankingList != null) yield break;
            var api = new ClassMatchRankingAPI(UserManager.Instance.Session);
            api.RegisterCallback(
                (AppAPI sender, ImmutableClassMatchRankingListModel rankingList) =>
                {
                    mRankingList = rankingList;
                },
                (AppAPI sender, APIError apiError) =>
                {
                    OnAPIError(apiError);
                });
            // The season comes from the report passed to the constructor; type is "top" or
            // "friend".
            api.Send(mSeasonReport.Season, type);
            while (mRankingList == null) yield return null;
        }

        private void AddViews()
        {
            // Two tabs are created, matching the index-to-type mapping in OnSelectTab.
            AddTabView(2);
            AddRankingView();
        }

        private RankingClassMatchCell CreateRankingCell()
        {
            var cell = new RankingClassMatchCell(sender =>
            {
                // The row is read through sender.Index at tap time, so a reused cell opens the
                // entry it currently shows.
                var info = mRankingList[sender.Index];
                PresentOthersCardDetail(info.LeaderCard.CopyAsMutableCardModel());
            });
            return cell;
        }

        private void UpdateRankingCell(RankingClassMatchCell cell)
        {
            // Each cell is refreshed from the list entry at its own index whenever the list view
            // updates it.
            cell.Update(mRankingList[cell.Index]);
        }
    }
}
