/*
 * Base for screens that search for a PvP opponent and then move on to the next screen. Appear
 * hooks the hardware back key and keeps the device awake; Disappear and Destroy undo both and tear
 * down the search view. mSearchHelper holds the matching ticket and the running search. Disappear
 * only cancels the search, while Destroy leaves the ticket and destroys the helper. Once a search
 * ends, PushOpponentListIfRequired picks the next screen. For an auto-matching ready type with at
 * least one opponent, it opens an NPC ready or invite screen. Otherwise it opens the opponent list
 * screen.
 */
using System;
using UnityEngine;
using BraleZo.ReversiD.Alerts;
using BraleZo.ReversiD.Main.Helpers;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Services;

namespace BraleZo.ReversiD.Main.Controllers.PvPBattle
{
    public abstract class AbstractSearchViewController : AbstractPvPReadyViewController
    {
        /// <summary>
        /// Created in the constructor and set to null only by DestroyHelper, so any member that can
        /// run after Destroy must null-check it.
        /// </summary>
        protected PvPSearchOpponentAPIHelper mSearchHelper;
        protected int mTimeOutSeconds;
        
        #region Constructor
        public AbstractSearchViewController(pumpkin.display.DisplayObjectContainer container) : base(container)
        {
            mSearchHelper = new PvPSearchOpponentAPIHelper();
        }
        #endregion

        #region IViewController implements
        public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
        {
            base.Appear(animated, destinationContent, navigationOptions);
            HardKeyInputService.Instance.RegisterBackEvent(OnHardKeyBackEvent);
            
            // Keeps the screen on while a search may be running; Disappear and Destroy both put
            // back the system setting.
            Screen.sleepTimeout = SleepTimeout.NeverSleep;
        }
        
        public override void Disappear(bool animated)
        {
            // Disappear cancels the helper's search but does not null the helper, so the same
            // controller can appear again and search anew.
            RemoveSearchView();
            mSearchHelper.Cancel();
            
            HardKeyInputService.Instance.UnregisterBackEvent(OnHardKeyBackEvent);
            
            Screen.sleepTimeout = SleepTimeout.SystemSetting;
            base.Disappear(animated);
        }
        
        public override void Destroy()
        {
            RemoveSearchView();
            // DestroyHelper leaves the matching ticket before destroying the helper, so the ticket
            // is released while the helper still exists.
            DestroyHelper();
            
            HardKeyInputService.Instance.UnregisterBackEvent(OnHardKeyBackEvent);
            
            Screen.sleepTimeout = SleepTimeout.SystemSetting;
            
            base.Destroy();
        }
        #endregion
        
        #region Protected functions
        
        /// <summary>
        /// The base version only clears the existing view; overrides that call it get a clean slate
        /// before building their own view.
        /// </summary>
        protected virtual void AddSearchView()
        {
            RemoveSearchView();
        }
        
        protected virtual void RemoveSearchView()
        {
        }
        
        /// <summary>
        /// Leaves the ticket for the current ReadyType; does nothing once DestroyHelper has nulled
        /// the helper.
        /// </summary>
        protected void LeaveMatchingTicket()
        {
            if (mSearchHelper == null)
            {
                return;
            }
            
            mSearchHelper.LeaveTicket(ReadyType);
        }
        
        /// <summary>
        /// Passing null opponents makes PushOpponentListIfRequired see no opponent, so a timeout
        /// always ends on the opponent list screen.
        /// </summary>
        protected virtual void TimeoutSearch()
        {
            LeaveMatchingTicket();
            
            if (mSearchHelper != null)
            {
                mSearchHelper.Cancel();
            }
            
            PushOpponentListIfRequired(ReadyType, null);
        }
        
        protected virtual void CancelSearch()
        {
            CancelReady();
        }
        
        /// <summary>
        /// Releases the scene lock and closes the ready flow before the alert appears;
        /// closeCallback, if given, runs when the alert is closed.
        /// </summary>
        protected void OnSearchAPIError(APIError apiError, Action closeCallback = null)
        {
            MainScene.Instance.Unlock();
            
            CloseReady(false);
            
            AlertsFactory.CreateAPIError(CameraHelper.AlertLayer, apiError, (IAlert index, int alert) =>
            {
                if (closeCallback != null)
                {
                    closeCallback();
                }
            }, "閉じる");
        }
        
        /// <summary>
        /// Wraps one opponent into a list model for PushOpponentListIfRequired; a null opponent
        /// gives an empty list, which that method treats as no opponent.
        /// </summary>
        protected ImmutablePvPBattleOpponentListModel ConvertOpponentList(ImmutablePvPBattleOpponentModel opponent)
        {
            var list = new System.Collections.Generic.List<ImmutablePvPBattleOpponentModel>();
            
            if (opponent != null)
            {
                list.Add(opponent);
            }
            
            return new ImmutablePvPBattleOpponentListModel(list);
        }
        
        protected void PushOpponentListIfRequired(PvPReadyType readyType, ImmutablePvPBattleOpponentListModel opponents, string reservedTicket = null)
        {
            var isAutoMatchingReadyType = PvPReadyHelper.IsAutoMatchingReadyType(readyType);
            
            // 「レートマッチ対戦」と「クラス対戦」はクライアント側のフローを統一したので
            // 対戦相手決定後に不要チケットの削除を行う
            if (isAutoMatchingReadyType)
            {
                LeaveMatchingTicket();
            }
            
            // A null list and an empty list both count as no opponent.
            var hasOpponent = opponents != null && opponents.Count != 0;
            
            // 「対戦相手」が存在する場合は対象を画面に通知する
            // 存在しないか、もしくはマッチング以外の場合は「対戦相手リスト画面」に遷移する
            if (isAutoMatchingReadyType && hasOpponent)
            {
                // Only the first entry is used; for example, a list of three opponents sends the
                // player against opponents[0].
                var opponent = opponents[0];
                
                // NPC opponents go to NPCReadyViewController; any other opponent goes through
                // PushInvite.
                if (opponent.IsNPC)
                {
                    PushNPCReady(readyType, opponent);
                }
                else
                {
                    PushInvite(readyType, opponent);
                }
            }
            else
            {
                // This branch covers every non-auto-matching type, whatever the list holds, and
                // any auto-matching search that found no one; reservedTicket is passed on only
                // here.
                PushOpponentList(readyType, opponents, reservedTicket);
            }
        }
        #endregion
        
        #region Private functions
        private void DestroyHelper()
        {
            LeaveMatchingTicket();
            
            if (mSearchHelper != null)
            {
                mSearchHelper.Destroy();
            }
            
            mSearchHelper = null;
        }
        
        /// <summary>
        /// The back key cancels the search only when HardKeyBackable allows backing out of the PvP
        /// ready navigation.
        /// </summary>
        private void OnHardKeyBackEvent(object sender, HardKeyBackEventArgs args)
        {
            if (HardKeyBackable.BackablePvPReadyNavigation())
            {
                CancelSearch();
            }
        }
        
        private void PushOpponentList(PvPReadyType readyType, ImmutablePvPBattleOpponentListModel opponents, string reservedTicket = null)
        {
            var controller = new PvPOpponentListViewController(mContainer_mc, readyType, opponents, reservedTicket);
            
            NavigationController.PushViewController(controller);
        }
        
        private void PushNPCReady(PvPReadyType readyType, ImmutablePvPBattleOpponentModel opponent)
        {
            var controller = new NPCReadyViewController(mContainer_mc, readyType, opponent);
            
            NavigationController.PushViewController(controller);
        }
        #endregion
    }
}
