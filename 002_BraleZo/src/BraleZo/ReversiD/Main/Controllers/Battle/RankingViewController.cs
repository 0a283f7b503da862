/*
 * TOP100 ranking screen for one battle schedule term. Each Appear locks the main scene, fetches
 * the ranking through CupRankingAPI unless it is already cached, then unlocks and builds the list.
 * Tapping a row copies that entry's leader card to a mutable model and shows it in a modal card
 * detail view. Disappear removes only the list view and keeps the ranking, so a later Appear skips
 * the request; Destroy also unloads all materials.
 */
using BraleZo.ReversiD.Alerts;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Main.Helpers;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Main.Views.Battle;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Utils;
using pumpkin.display;
using System.Collections;

namespace BraleZo.ReversiD.Main.Controllers.Battle
{
    /// <summary>
    ///     ランキングの ViewController
    /// </summary>
    public class RankingViewController : AppViewController
    {
        /// <summary>
        /// Passed unchanged to RankingListView.
        /// </summary>
        private BattleScheduleTerm mTerm;
        /// <summary>
        /// Cached across appearances; null means the ranking has not been received yet.
        /// </summary>
        private ImmutableRankingListModel mRankingList;
        private RankingListView mRankingList_mc;

        // ==================================================
        //
        //  Public
        //
        // ==================================================

        public RankingViewController(DisplayObjectContainer container, BattleScheduleTerm term) : base(container)
        {
            mTerm = term;
            this.Content = Content.EVENT_RANKING;
            Title = "TOP100";
        }

        public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN,
            INavigationOptions navigationOptions = null)
        {
            base.Appear(animated, destinationContent, navigationOptions);
            StartAppearTask();
        }

        public override void Disappear(bool animated)
        {
            base.Disappear(animated);
            RemoveRankingListView();
        }

        public override void Destroy()
        {
            RemoveRankingListView();
            MaterialManager.UnloadAllMaterials();
            base.Destroy();
        }

        public override NavigationBarStyle PreferredNavigationBarStyle()
        {
            return NavigationBarStyle.PURPLE;
        }

        public override NavigationBarTitleIcon PreferredNavigationBarTitleIcon()
        {
            return NavigationBarTitleIcon.EVENT;
        }

        // ==================================================
        //
        //  Private
        //
        // ==================================================

        private void StartAppearTask()
        {
            MainScene.Instance.Lock(true);
            mAppearTask = Routine.Serial(RetrieveRanking(), Routine.Func(() =>
            {
                MainScene.Instance.Unlock();
                AddRankingListView();
            }));
            UnityUtils.StartCoroutine(mAppearTask);
        }

        private IEnumerator RetrieveRanking()
        {
            // A cached ranking ends the step at once, with no API call.
            if (mRankingList != null)
            {
                yield break;
            }

            var api = new CupRankingAPI(UserManager.Instance.Session);
            api.RegisterCallback((AppAPI sender, ImmutableRankingListModel ranking) => 
                {
                    // Setting the field is what ends the polling loop below.
                    mRankingList = (ImmutableRankingListModel)ranking;
                },
                (AppAPI sender, APIError apiError) =>
                {
                    // On error the scene is unlocked and an alert offers a close button that pops
                    // this controller.
                    MainScene.Instance.Unlock();
                    AlertsFactory.CreateAPIError(CameraHelper.AlertLayer, apiError,
                        (_, i) => { NavigationController.PopViewController(); }, "閉じる");
                }
            );
            api.Send();

            // Polls once per frame until the success callback stores the ranking.
            while (mRankingList == null) {
                yield return null;
            }
        }

        private void AddRankingListView()
        {
            // Guard keeps a second Appear from adding a duplicate list.
            if (mRankingList_mc != null) {
                return;
            }
            
            var callback = new System.Action<int>((index) =>
            {
                // Row index maps straight into the ranking list; the leader card is copied to a
                // mutable model for the detail view.
                var card = (ImmutableCardModel)mRankingList[index].LeaderCard;
                base.PresentModalCardDetailView(card.CopyAsMutableCardModel());
            });
            
            mRankingList_mc = new RankingListView(mTerm, mRankingList, callback);
            mView_mc.addChild(mRankingList_mc);
        }

        private void RemoveRankingListView()
        {
            if (mRankingList_mc != null)
            {
                mRankingList_mc.Destroy();
                mView_mc.removeChild(mRankingList_mc);
                mRankingList_mc = null;
            }
        }
    }
}
