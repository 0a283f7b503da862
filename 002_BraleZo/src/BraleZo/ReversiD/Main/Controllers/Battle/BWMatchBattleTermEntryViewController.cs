/*
 * Shows the battle term to a user who has not yet joined a team and lets them join one. On appear,
 * the scene is locked while the match bundles load; then it is unlocked and the views are rebuilt.
 * The content shows both teams' rewards, entry cost, deck and friends. Choosing a team opens a
 * confirmation alert, and a confirmed choice calls the join API. A successful join updates the
 * banner area and fetches fresh match info. That info replaces this screen with the regular battle
 * term controller.
 */
using pumpkin.events;
using BraleZo.ReversiD.Alerts;
using BraleZo.ReversiD.Main.Helpers;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Main.Views.Battle;
using BraleZo.ReversiD.Utils;
using pumpkin.display;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Views;

namespace BraleZo.ReversiD.Main.Controllers.Battle
{
    public class BWMatchBattleTermEntryViewController : AbstractBWMatchTermViewController
    {
        /// <summary>
        /// Banner area model from the caller; it may be null. On a successful join it receives the
        /// chosen team and that team's deck.
        /// </summary>
        private BWMatchAreaModel mBannerBWMatchArea;

        public BWMatchBattleTermEntryViewController(DisplayObjectContainer container, BWMatchInfoModel bwMatchInfo, BWMatchAreaModel bannerBWMatchArea) 
            : base(container, BattleScheduleTerm.BATTLE, bwMatchInfo)
        {
            mBannerBWMatchArea = bannerBWMatchArea;
        }
        
        public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
        {
            base.Appear (animated, destinationContent, navigationOptions);
            StartAppearTask();
        }

        /// <summary>
        /// Bundles load before the views are built. `RemoveViews` runs first, so any views already
        /// present are replaced instead of duplicated.
        /// </summary>
        protected void StartAppearTask()
        {
            MainScene.Instance.Lock(true);
            mAppearTask = Routine.Serial(
                LoadSwfBundles(LinkageSWF.BWMATCH, LinkageSWF.COMMON_SELECT_MENU, mCustomSwfName),
                Routine.Func(() =>
                    {
                        UpdateBattleAreaModel();
                        MainScene.Instance.Unlock();
                        RemoveViews();
                        AddViews();
                    })
            );
            UnityUtils.StartCoroutine(mAppearTask);
        }

        protected override BattleAreaHeaderView CreateHeaderView()
        {
            return new BattleAreaHighHeaderView(mArea);
        }

        /// <summary>
        /// Design units; the base class multiplies both paddings by the content scale.
        /// </summary>
        protected override float GetScrollPaddingTop()
        {
            return 10;
        }

        protected override float GetScrollPaddingBottom()
        {
            return 100;
        }

        /// <summary>
        /// Both teams show the same entry cost, taken from the area's deck rule. Each team's friend
        /// button opens the friend list for that team.
        /// </summary>
        protected override AppDisplayObjectContainer CreateContent()
        {
            BWMatchBattleTermEntryView contentView = new BWMatchBattleTermEntryView(mCustomSwfName);
            contentView.SetEntryCallback((team) => {
                ShowEntryAlert(team);
            });
            int entryCost = mBWMatchInfo.BattleArea.DeckRule.DeckCost;
            contentView.SetWhiteTeamInfo(mBWMatchInfo.WhiteMainReward, entryCost,
                mBWMatchInfo.WhiteDeckType, mBWMatchInfo.WhiteFriendList, mBWMatchInfo.WhiteFriendCount,
                () => {
                    PushFriendListViewController(BWMatchTeam.W);
                });
            contentView.SetBlackTeamDetail(mBWMatchInfo.BlackMainReward, entryCost,
                mBWMatchInfo.BlackDeckType, mBWMatchInfo.BlackFriendList, mBWMatchInfo.BlackFriendCount,
                () => {
                    PushFriendListViewController(BWMatchTeam.B);
                });
            return contentView;
        }

        private void PushFriendListViewController(BWMatchTeam targetTeam)
        {
            BWMatchFriendListViewController viewController = new BWMatchFriendListViewController(mContainer_mc, 
                mBWMatchInfo.BattleArea.Id, targetTeam);
            NavigationController.PushViewController(viewController);
        }
        /// <summary>
        /// UNKNOWN is logged and ignored; `Entry` runs only when the positive button is chosen.
        /// </summary>
        private void ShowEntryAlert (BWMatchTeam team)
        {
            if (team == BWMatchTeam.UNKNOWN) {
                UnityEngine.Debug.LogError ("Invalid team = " + team);
                return;
            }
            string teamName = (team == BWMatchTeam.W) ? "白チーム" : "黒チーム";
            Alert.Create (CameraHelper.AlertLayer, "参加チーム確認", teamName + "で参加しますか?", "参加", null, (sender, index) => {
                if (sender.IsSelectPositive) {
                    Entry (team);
                }
            }, "sfx_sys005");
        }

        /// <summary>
        /// On success the lock is not released here; the info request that follows locks again and
        /// unlocks in its callbacks. On failure it unlocks and shows the API error.
        /// </summary>
        private void Entry (BWMatchTeam team)
        {
            MainScene.Instance.Lock (true);
            BWMatchJoinAPI api = new BWMatchJoinAPI (UserManager.Instance.Session);
            api.RegisterCallback ((sender) => {
                OnEntrySuccess (team);

            }, (sender, apiError) => {
                MainScene.Instance.Unlock ();
                AlertsFactory.CreateAPIError (CameraHelper.AlertLayer, apiError, (alert, index) => {
                });
            });
            api.Send (mBWMatchInfo.BattleArea.Id, team);
        }

        private void OnEntrySuccess (BWMatchTeam entryTeam)
        {
            // Team B gets the black deck; any other team gets the white deck.
            DeckMaster deckType = (entryTeam == BWMatchTeam.B) ? mBWMatchInfo.BlackDeckType : mBWMatchInfo.WhiteDeckType;
            if (mBannerBWMatchArea != null) {
                mBannerBWMatchArea.SetTeam (entryTeam, deckType);
            }

            RetrieveLatestBWMatchInfo ();
        }

        /// <summary>
        /// On success the new info replaces `mBWMatchInfo`, and the screen is swapped. On error,
        /// closing the alert pops this controller.
        /// </summary>
        private void RetrieveLatestBWMatchInfo ()
        {
            MainScene.Instance.Lock (true);
            BWMatchInfoAPI bwmatchInfoAPI = new BWMatchInfoAPI (UserManager.Instance.Session);
            bwmatchInfoAPI.RegisterCallback ((sender, bwmatchInfo) => {
                MainScene.Instance.Unlock ();
                this.mBWMatchInfo = bwmatchInfo;
                SwapBWMatchBattleTermViewController ();
            }, (sender, apiError) => {
                MainScene.Instance.Unlock ();
                AlertsFactory.CreateAPIError (CameraHelper.AlertLayer, apiError, (alert, index) => {
                    NavigationController.PopViewController ();
                });
            });
            bwmatchInfoAPI.Send (mBWMatchInfo.BattleArea.Id);
        }

        /// <summary>
        /// The new controller is built from the refreshed info, so it reflects the team just
        /// joined.
        /// </summary>
        private void SwapBWMatchBattleTermViewController ()
        {
            BWMatchBattleTermViewController viewController = new BWMatchBattleTermViewController (mContainer_mc, this.mBWMatchInfo);
            NavigationController.SwapNavigationController (viewController, null);
        }
    }
}
