/*
 * Matchmaking screen for BW matches. On Appear it adds a countdown search view, connects PvP and
 * starts a BW search with the deck chosen earlier; a found opponent goes to the opponent-list step
 * and an API error removes the view and is reported. Leaving the screen drops the matching ticket,
 * and cancelling pops this controller.
 */
using BraleZo.ReversiD.Main.Controllers.PvPBattle;
using BraleZo.ReversiD.Alerts;
using BraleZo.ReversiD.Main.Views.PvPBattle;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Main.Helpers;
using BraleZo.ReversiD.Main.Views;
using BraleZo.ReversiD.Main.Controllers;

namespace BraleZo.ReversiD.Main.Controllers.PvPBattle
{
    public class SearchBWMatchViewController : AbstractSearchViewController
    {
        private SearchMatchingView mSearchView_mc;
        
        public SearchBWMatchViewController(pumpkin.display.DisplayObjectContainer container) : base(container)
        {
            Content = Content.PVP_READY_BWMATCH;
            Title = "対戦相手検索";
            ReadyType = PvPReadyType.BW;
            // The BW search reuses the colosseum matching timeout for its countdown.
            mTimeOutSeconds = StaticData.Instance.ColosseumMatchingTimeoutSeconds;
        }

        public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
        {
            base.Appear(animated, destinationContent, navigationOptions);
            
            // 検索開始
            Search();
        }

        public override void Disappear(bool animated)
        {
            // The matching ticket is dropped before the base class hides the view.
            LeaveMatchingTicket();
            
            base.Disappear(animated);
        }

        public override void Destroy()
        {
            base.Destroy();
        }

        #region 継承関数
        protected override void AddSearchView()
        {
            base.AddSearchView();

            // The first callback fires when the countdown expires, the second when the user
            // cancels.
            mSearchView_mc = new SearchMatchingView(()=> {
                TimeoutSearch();
            }, ()=> {
                CancelSearch();
            });
            mView_mc.addChild(mSearchView_mc);
        }

        protected override void RemoveSearchView()
        {
            if (mSearchView_mc != null)
            {
                mSearchView_mc.Destroy();
                mView_mc.removeChild(mSearchView_mc);
                mSearchView_mc = null;
            }
        }

        /// <summary>
        /// Cancelling just pops this screen, so its Disappear drops the matching ticket.
        /// </summary>
        protected override void CancelSearch()
        {
            NavigationController.PopViewController();
        }
        #endregion

        private void Search()
        {
            // The view is created before the hint and countdown start, since both are called on
            // it.
            AddSearchView();
            // PvP接続
            ConnectPvP();

            mSearchView_mc.StartHint(HintType.PVP, 604f);
            mSearchView_mc.StartCountDown(mTimeOutSeconds);
            
            // Needs Controller.SelectedDeck to be set before this screen appears, because its No
            // is sent with the request.
            mSearchHelper.SearchBWMatch(UserManager.Instance.Session, TargetBattleArea.Id, null, Controller.SelectedDeck.No, 500, (opponent)=>{
                SuccessSearch(opponent);
            }, (apiError)=> {
                RemoveSearchView();
                OnSearchAPIError(apiError, null);
            });
        }

        private void SuccessSearch(ImmutablePvPBattleOpponentModel opponent)
        {
            // Ignores a result that arrives after the search view was removed, for example after
            // an API error.
            if (mSearchView_mc == null) { return; }

            PushOpponentListIfRequired(ReadyType, ConvertOpponentList(opponent));
        }
    }
}
