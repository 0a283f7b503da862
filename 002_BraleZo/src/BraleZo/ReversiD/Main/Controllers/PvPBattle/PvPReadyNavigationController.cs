/*
 * Runs the PvP preparation screens inside a tab. It owns a PvPReady session, subscribes to its
 * events (invite confirmation, opponent leave or reject, API and action errors, deck confirmation,
 * ready completion) and answers each one by pushing the matching view controller or a failure
 * screen. The public Push* methods show the controller, reset the stack to its top and push a
 * deck-select or friend-search view, storing any ready-info model they are given in ReadyInfo. On
 * completion the event arguments are checked against the ready type on screen, then either shown
 * on a completed screen or handed to BattleNavigationHelper. Cancelling or failing ends by calling
 * AuthLive on the session again.
 */
using System;
using BraleZo.ReversiD.Main.Views;
using BraleZo.ReversiD.Main.Events;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Main.Views.PvPBattle;
using BraleZo.ReversiD.Main.Helpers;
using BraleZo.ReversiD.Main.PvP;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Alerts;
using BraleZo.ReversiD.Views;

namespace BraleZo.ReversiD.Main.Controllers.PvPBattle
{
    /// <summary>
    /// Navigation controller whose pushed views read Ready, ReadyInfo and SelectedDeck through it
    /// and report back through the internal methods CloseReady, CancelInvite, CancelSearch,
    /// FailReady and MoveToPvPBattle.
    /// </summary>
    public class PvPReadyNavigationController : AppNavigationController
    {
        /// <summary>
        /// 招待許諾に対する待機タイムアウト秒数
        /// </summary>
        public const int TIMEOUT_SECONDS_INVITE_CONFIRM = 15;

        /// <summary>
        /// Alert shown for the current incoming invite, or null when none is shown; the alert's own
        /// callback and HideInviteConfirm both clear it.
        /// </summary>
        private PvPInviteConfirmAlert mInvitedAlert_mc;
        /// <summary>
        /// Background inserted at child index 0 of mView_mc, so it sits beneath everything added
        /// later.
        /// </summary>
        private BackgroundView mBg_mc;

        /// <summary>
        /// Creates a fresh ready-info model and the PvPReady session, and subscribes seven
        /// handlers; Destroy unsubscribes them before destroying the session.
        /// </summary>
        public PvPReadyNavigationController(pumpkin.display.DisplayObjectContainer container, MainTabBarController tabController) : base(container, tabController, true)
        {
            ReadyInfo = new PvPReadyInfoModel();
            Ready = new PvPReady();
            Ready.ConfirmInviteEvent += OnConfirmInviteEvent;
            Ready.OpponentLeaveEvent += OnOpponentLeaveEvent;
            Ready.OpponentRejectEvent += OnOpponentRejectEvent;
            Ready.APIErrorEvent += OnAPIErrorEvent;
            Ready.ActionErrorEvent += OnActionErrorEvent;
            Ready.ReadyCompleteEvent += OnReadyCompleteEvent;
            Ready.ConfirmDeckEvent += OnConfirmDeckEvent;

            // 背景追加
            AddBackground();
        }

        /// <summary>
        /// Static, so listeners need no instance; raised with true from Appear and false from
        /// Disappear, and the empty delegate lets it be invoked without a null check.
        /// </summary>
        public static event EventHandler<PvPReadyEventArgs> PvPReadyEvent = delegate { };
        public event EventHandler<PvPReadyEditIncmpleteDeckEvent> EditIncompleteDeckEvent = delegate { };

        #region プロパティ
        /// <summary>
        /// Stops Appear from running twice; Disappear and Destroy set it back to false.
        /// </summary>
        public bool Appeared { get; private set; }

        public bool RunningReadyProccess { get { return Ready.RunningReadyProccess; } }

        public PvPReady Ready { get; private set; }
        /// <summary>
        /// UNKNOWN when no view controller is current; otherwise the ReadyType of the current
        /// controller, read as an AbstractPvPReadyViewController.
        /// </summary>
        public PvPReadyType CurrentDisplayReadyType { get { return CurrentViewController == null ? PvPReadyType.UNKNOWN : (CurrentViewController as AbstractPvPReadyViewController).ReadyType; } }
        /// <summary>
        /// True only while a search view is on top; auto-matching invites are accepted only in that
        /// state.
        /// </summary>
        public bool IsPollingOpponents { get { return CurrentViewController is AbstractSearchViewController; } }
        /// <summary>
        /// Deck chosen for the coming battle; every PopToTopViewController clears it, and
        /// PushBattleInfoIfRequired passes it to the skip screen.
        /// </summary>
        public CardDeckModel SelectedDeck { get; internal set; }

        /// <summary>
        /// Mode-specific settings passed on to BattleNavigationHelper; replaced with a plain
        /// PvPReadyInfoModel on each pop to top and with the caller's model by the PushSelectDeck
        /// methods that take one.
        /// </summary>
        public IPvPReadyInfoModel ReadyInfo { get; private set; }
        #endregion

        #region 外部公開API
        public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
        {
            // A second call while shown returns here, so the dummy view, the bar animation and
            // PvPReadyEvent are not repeated.
            if (Appeared) { return; }
            Appeared = true;
            base.Appear(animated, destinationContent, navigationOptions);

            // 初回PvP準備画面表示ならば、
            // 来たViewControllerに戻るため、ダミーのViewControllerをPush
            if (IsEmptyViewController)
            {
                PushViewController(new TopEmptyViewController(ContentView));
            }

            if (animated)
            {
                NavigationBar.Animate();
            }

            // Tells static listeners that the PvP ready screens are now showing.
            PvPReadyEvent(this, new PvPReadyEventArgs(true));
        }

        /// <summary>
        /// Pops first so ReadyInfo and SelectedDeck are reset before the base class hides the
        /// controller.
        /// </summary>
        public override void Disappear(bool animated)
        {
            // 全ViewControllerをPop
            PopToTopViewController();
            base.Disappear(animated);

            // スリープを有効にする
            UnityEngine.Screen.sleepTimeout = UnityEngine.SleepTimeout.SystemSetting;

            // Cleared after the base call so that a later Appear runs in full again.
            Appeared = false;

            PvPReadyEvent(this, new PvPReadyEventArgs(false));
        }

        /// <summary>
        /// Reached from PushReadyCompletedIfRequired and from the completed screen's button; it
        /// validates again at call time, so arguments shown earlier are checked against whatever
        /// ready type is displayed when the button is pressed.
        /// </summary>
        internal void MoveToPvPBattle(PvPReadyCompleteEventArgs args)
        {
            if (! ValidatePvPReadyCompleteEvent(args))
            {
                // ValidatePvPReadyCompleteEvent has already shown the error alert and closed the
                // ready flow.
                return;
            }

            // バトル遷移ヘルパーでPvPバトルへ遷移
            BattleNavigationHelper.MoveToPvPBattle(
                args.Play,
                args.ReadyType, 
                args.OwnDeck, 
                args.OpponentDeck, 
                args.Opponent, 
                args.IsHost, 
                args.BoardId, 
                args.MatchingTimeSeconds,
                ReadyInfo
                );
        }

        /// <summary>
        /// Each return to the top throws away the previous mode's ready info and deck, so callers
        /// that need their own model must set it after this call.
        /// </summary>
        public override void PopToTopViewController(Content destinationContent = Content.UNKNOWN, INavigationOptions options = null)
        {
            // 検索readyを毎回上書き
            ReadyInfo = new PvPReadyInfoModel();
            // Ready情報（選択デッキ）を上書き
            SelectedDeck = null;

            base.PopToTopViewController(destinationContent, options);
        }

        /// <summary>
        /// After this Ready is null, so members that use it (RunningReadyProccess, Leave, AuthLive
        /// and the Push* paths that reach them) must not run again on this instance.
        /// </summary>
        public override void Destroy()
        {
            Appeared = false;

            // 予期せぬDestroy時はPvPReadyを破棄
            Ready.ReadyCompleteEvent -= OnReadyCompleteEvent;
            Ready.ConfirmDeckEvent -= OnConfirmDeckEvent;
            {
                Ready.ConfirmInviteEvent -= OnConfirmInviteEvent;
                Ready.OpponentLeaveEvent -= OnOpponentLeaveEvent;
                Ready.OpponentRejectEvent -= OnOpponentRejectEvent;
                Ready.ActionErrorEvent -= OnActionErrorEvent;
            }
            Ready.Destroy();
            Ready = null;

            // 背景除去
            RemoveBackground();
            // 招待画面除去
            HideInviteConfirm();

            // 元に戻すもの
            base.Destroy();
        }

        #region オンライン独自
        /// <summary>
        /// Skips the new AuthLive while the session reports a ready process in progress.
        /// </summary>
        public void AuthLiveIfConnectable()
        {
            if (Ready.RunningReadyProccess)
            {
                return;
            }

            AuthLive();
        }

        public void Leave()
        {
            Ready.Leave();
        }

        /// <summary>
        /// Each Push* method follows the same order: Appear (a no-op if already shown), pop to top,
        /// which resets ReadyInfo and SelectedDeck, then push the new view on ContentView.
        /// </summary>
        public void PushSearchFriendNear()
        {
            Appear(true);
            PopToTopViewController();
            var view = new SearchFriendNearViewController(ContentView);
            PushViewController(view);
        }

        public void PushSearchFriendDirect()
        {
            Appear(true);
            PopToTopViewController();
            var view = new SearchFriendDirectViewController(ContentView);
            PushViewController(view);
        }

        public void PushSearchFriendList()
        {
            Appear(true);
            PopToTopViewController();
            var view = new SearchFriendListViewController(ContentView);
            PushViewController(view);
        }

        //PvP画面
        public void PushSelectDeckQuickBattle()
        {
            Appear(true);
            PopToTopViewController();
            var view = new SelectDeckQuickViewController(ContentView);
            PushViewController(view);
        }

        /// <summary>
        /// The model is stored after PopToTopViewController, which would otherwise overwrite it
        /// with a fresh PvPReadyInfoModel.
        /// </summary>
        public void PushSelectDeckColosseum(ColosseumReadyInfoModel readyInfo)
        {
            Appear(true);
            PopToTopViewController();

            ReadyInfo = readyInfo;

            // A cup colosseum area selects decks of type NARROW; any other area uses TOP.
            var deckType = ReadyInfo.TargetBattleArea.IsCupColosseum ? DeckType.NARROW : DeckType.TOP;
            var view = new SelectDeckColosseumViewController(ContentView, deckType);
            view.SetSeClickEnabled(ReadyInfo.TargetBattleArea.StageSelectClick);
            PushViewController(view);
        }

        public void PushSelectDeckClassMatch(ClassMatchReadyInfoModel readyInfo)
        {
            Appear(true);
            PopToTopViewController();

            ReadyInfo = readyInfo;

            var view = new SelectDeckClassMatchViewController(ContentView);
            PushViewController(view);
        }

        public void PushSelectDeckCup(CupReadyInfoModel readyInfo)
        {
            Appear(true);
            PopToTopViewController();

            ReadyInfo = readyInfo;

            var view = new SelectDeckCupViewController(ContentView);
            PushViewController(view);
        }

        public void PushSelectDeckBWMatch(BWMatchReadyInfoModel readyInfo)
        {
            Appear(true);
            PopToTopViewController();

            ReadyInfo = readyInfo;

            var view = new SelectDeckBWMatchViewController(ContentView);
            PushViewController(view);
        }

        /// <summary>
        /// Forwards the deck number to EditIncompleteDeckEvent subscribers; nothing else here
        /// reacts to it.
        /// </summary>
        public void BroadcastEditIncompleteEventDeck(int targetDeckNo)
        {
            EditIncompleteDeckEvent(this, new PvPReadyEditIncmpleteDeckEvent(targetDeckNo));
        }

        /// <summary>
        /// CloseReady, CancelInvite and CancelSearch all go through CancelPvPReady; only CloseReady
        /// can pass forcePlay to make the session leave first.
        /// </summary>
        internal void CloseReady(bool forcePlay = false)
        {
            CancelPvPReady(forcePlay);
        }

        internal void CancelInvite()
        {
            CancelPvPReady();
        }

        internal void CancelSearch()
        {
            CancelPvPReady();
        }

        /// <summary>
        /// Lets a child view show the failure screen for the given reason.
        /// </summary>
        internal void FailReady(PvPFailureReason reason)
        {
            PushReadyFailure(reason);
        }
        #endregion
        #endregion

        #region テンプレートメソッド
        /// <summary>
        /// Supplies the PvP-ready specific navigation bar in place of the default one.
        /// </summary>
        protected override NavigationBar CreateNavigationBar(Action<NavigationBar> callback)
        {
            return new NavigationBarPvPReady(callback);
        }
        #endregion

        #region プライベートAPI
        private void AuthLive()
        {
            Ready.AuthLive();
        }

        /// <summary>
        /// With forcePlay the session leaves first with Leave(true); then Disappear pops every
        /// view, and AuthLive is called on the session again.
        /// </summary>
        private void CancelPvPReady(bool forcePlay = false)
        {
            if (forcePlay) { Ready.Leave(true); }

            Disappear(true);
            AuthLive();
        }

        /// <summary>
        /// Safe to call with no alert shown; the field is cleared so a later call does nothing.
        /// </summary>
        private void HideInviteConfirm()
        {
            if (mInvitedAlert_mc != null)
            {
                mInvitedAlert_mc.Hide();
                mInvitedAlert_mc = null;
            }
        }

        private void AddBackground()
        {
            // Removing first leaves at most one background even when this runs twice.
            RemoveBackground();

            mBg_mc = new BackgroundView();
            mView_mc.addChildAt(mBg_mc, 0);
        }

        private void RemoveBackground()
        {
            if (mBg_mc != null)
            {
                mBg_mc.Destroy();
                mView_mc.removeChild(mBg_mc);
                mBg_mc = null;
            }
        }
        #endregion

        /// <summary>
        /// For auto-matching invites the user is not asked: the invite is accepted only while a
        /// search view of the same ready type is on screen. For example, a BW invite arriving
        /// during a BW search is accepted; if no search is running, it is logged and AuthLive is
        /// called without accepting.
        /// </summary>
        private void SkipInviteConfirmThenAcceptInvite(PvPReadyType invitedReadyType)
        {
            if (IsPollingOpponents && CurrentDisplayReadyType == invitedReadyType) {
                PushInviceAccept(invitedReadyType);
                Ready.Accept(true);
            } else {
                UnityEngine.Debug.LogError("PvPReadyTypeがミスマッチ");
                UnityEngine.Debug.LogError("現在検索中か: " + IsPollingOpponents);
                UnityEngine.Debug.LogError("招待されたvPReadyType: " + invitedReadyType);
                UnityEngine.Debug.LogError("表示中のPvPReadyType: " + CurrentDisplayReadyType);
                Ready.AuthLive();
            }
        }

        /// <summary>
        /// Appear first, so the accept screen can be pushed even when the controller is hidden.
        /// </summary>
        private void PushInviceAccept(PvPReadyType readyType)
        {
            Appear(true);

            var controller = new PvPInviteAcceptViewController(ContentView, readyType, 30);
            PushViewController(controller);
        }

        /// <summary>
        /// The displayed ready type is read before PopToTopViewController, because after the pop
        /// the current controller is the top view and the failure screen would get the wrong type.
        /// It also unlocks the scene and closes any invite alert left open.
        /// </summary>
        private void PushReadyFailure(PvPFailureReason reason)
        {
            Appear(true);
            MainScene.Instance.Unlock();
            HideInviteConfirm();

            var currentReadyType = CurrentDisplayReadyType;
            PopToTopViewController();

            PvPReadyFailureViewController controller = new PvPReadyFailureViewController(ContentView, currentReadyType, reason);
            PushViewController(controller);
            AuthLive();
        }

        /// <summary>
        /// Refuses a new invite while an auto-matching flow is on screen and calls AuthLive
        /// instead; otherwise asks the user through a timed alert.
        /// </summary>
        private void ShowInviteConfirmAlert(PvPReadyType invitedReadyType, ImmutablePvPBattleOpponentModel opponent)
        {
            if (PvPReadyHelper.IsAutoMatchingReadyType(CurrentDisplayReadyType)) {
                UnityEngine.Debug.LogError("現在別のPvPでマッチングフロー中");
                Ready.AuthLive();
                return;
            }

            mInvitedAlert_mc = new PvPInviteConfirmAlert(opponent, invitedReadyType, TIMEOUT_SECONDS_INVITE_CONFIRM, (alert, index) => {
                bool accepted = alert.IsSelectPositive;
                // Cleared before handling the choice, so HideInviteConfirm does not hide an alert
                // that has already closed.
                mInvitedAlert_mc = null;
                SelectInviteConfirmAlert(invitedReadyType, accepted);
            });
            mInvitedAlert_mc.ShowAt(CameraHelper.AlertLayer, "sfx_sys005");
        }

        /// <summary>
        /// Accepting pushes the accept screen and then calls Accept(true); declining calls
        /// Accept(false) and then closes the ready flow.
        /// </summary>
        private void SelectInviteConfirmAlert(PvPReadyType invitedReadyType, bool accepted)
        {
            if (accepted) {
                PushInviceAccept(invitedReadyType);
                Ready.Accept(true);
            } else {
                Ready.Accept(false);
                CloseReady();
            }
        }

        private void PushBattleInfoIfRequired(PvPReadyType readyType, string boardId, ImmutablePvPBattleOpponentModel opponent)
        {
            // Types that pick a deck first get the skip screen with SelectedDeck; the others get
            // the info screen with board id and opponent. Both are built on mContainer_mc, not
            // ContentView.
            if (PvPReadyHelper.RequiredFirstSelectDeckPvPType(readyType)) {
                var controller = new PvPBattleInfoSkipViewController(mContainer_mc, readyType, SelectedDeck, 30);
                PushViewController(controller);
            } else {
                var controller = new PvPBattleInfoViewController(mContainer_mc, readyType, boardId, opponent);
                PushViewController(controller);
            }
        }

        /// <summary>
        /// Types that need a completion display are validated and shown on
        /// ReadyCompletedViewController; the others go straight to MoveToPvPBattle, which validates
        /// on its own.
        /// </summary>
        private void PushReadyCompletedIfRequired(PvPReadyCompleteEventArgs args)
        {
            if (PvPReadyHelper.RequiredReadyCompleteDisplay(CurrentDisplayReadyType)) {
                // バリデート
                if (!ValidatePvPReadyCompleteEvent(args)) {
                    return;
                }

                var controller = new ReadyCompletedViewController(mContainer_mc, args);
                PushViewController(controller);
            } else {
                MoveToPvPBattle(args);
            }
        }

        private void ShowAlertPvPReadyEvent(string status, string description)
        {
            // The failure screen is pushed first, then the alert is shown over it.
            PushReadyFailure(PvPFailureReason.UNKNOWN);

            // In debug mode the status is appended in brackets: description "x" with status "5"
            // gives "x\n[5]"; otherwise only the description is shown.
            string message = StaticData.Instance.EnabledDebugMode ? description + "\n[" + status + "]" : description;   
            Alert.Create(CameraHelper.PvPReadyLayer, "バトル準備", message, (alert, index) => {
                // Closing the alert hides the whole controller and calls AuthLive.
                CancelPvPReady();
            }, "閉じる", "sfx_sys005");
        }

        /// <summary>
        /// Builds a status code from one digit per failed check, in fixed order. For example, a
        /// missing own deck and a missing board id give "25"; then "G" or "H" is appended for guest
        /// or host, giving "25G" when not host. An empty code means valid.
        /// </summary>
        private bool ValidatePvPReadyCompleteEvent(PvPReadyCompleteEventArgs args)
        {
            string status = string.Empty;
            if (args.ReadyType != CurrentDisplayReadyType) status += "1";
            if (args.OwnDeck == null) status += "2";
            if (args.OpponentDeck == null) status += "3";
            if (args.Opponent == null) status += "4";
            if (args.BoardId == null) status += "5";
            if (ReadyInfo == null) status += "6";
            if (CurrentDisplayReadyType == PvPReadyType.UNKNOWN) status += "7";

            if (!string.IsNullOrEmpty(status)) {
                // Unlocks the scene so the error alert can be used.
                MainScene.Instance.Unlock();
                status += (!args.IsHost) ? "G" : "H";
                Alert.Create(CameraHelper.AlertLayer, "バトル準備", "バトルの準備に失敗しました。もう一度お試しください。\n\n[" + status + "]", null, "閉じる", "sfx_sys005");
                // Forces the session to leave, so a half-prepared match is not left open.
                CloseReady(true);
                return false;
            }

            return true;
        }

        private void DumpPvPReadyEvent(object args)
        {
        }

        #region オンラインイベント購読
        private void OnConfirmInviteEvent(object sender, PvPReadyConfirmInviteEventArgs args)
        {
            DumpPvPReadyEvent(args);

            var invitedReadyType = args.PvPType;
            // Auto-matching types skip the confirmation alert; other types ask the user.
            if (PvPReadyHelper.IsAutoMatchingReadyType(invitedReadyType)) {
                SkipInviteConfirmThenAcceptInvite(invitedReadyType);
            } else {
                ShowInviteConfirmAlert(invitedReadyType, args.Opponent);
            }
        }

        private void OnOpponentLeaveEvent(object sender, PvPReadyOpponentLeaveEventArgs args)
        {
            DumpPvPReadyEvent(args);
            // Reports the opponent leaving through the standard failure screen.
            PushReadyFailure(PvPFailureReason.EXIT_OPPONENT);
        }

        private void OnOpponentRejectEvent(object sender, PvPReadyOpponentRejectEventArgs args)
        {
            DumpPvPReadyEvent(args);
            PushReadyFailure(PvPFailureReason.REJECTED);
        }

        /// <summary>
        /// Unlocks the scene, shows the API error alert, shows the failure screen and leaves the
        /// session, in that order.
        /// </summary>
        private void OnAPIErrorEvent(object sender, PvPReadyAPIErrorEventArgs args)
        {
            DumpPvPReadyEvent(args);
            MainScene.Instance.Unlock();
            AlertsFactory.CreateAPIError(CameraHelper.PvPReadyLayer, args.APIError, null, "閉じる");
            PushReadyFailure(PvPFailureReason.API_ERROR);
            Ready.Leave();
        }

        private void OnActionErrorEvent(object sender, PvPReadyActionErrorEventArgs args)
        {
            DumpPvPReadyEvent(args);
            // Passes the status as text so debug builds can show it next to the message.
            ShowAlertPvPReadyEvent(args.Status.ToString(), args.Message);
            Ready.Leave();
        }

        private void OnConfirmDeckEvent(object sender, PvPReadyConfirmDeckEventArgs args)
        {
            DumpPvPReadyEvent(args);
            // The session has confirmed decks; shows the battle info screen that fits the ready
            // type.
            PushBattleInfoIfRequired(args.PvPType, args.BoardId, args.Opponent);
        }

        private void OnReadyCompleteEvent(object sender, PvPReadyCompleteEventArgs args)
        {
            DumpPvPReadyEvent(args);
            // Shows the completed screen or moves to battle, depending on the ready type on
            // screen.
            PushReadyCompletedIfRequired(args);
        }
        #endregion

        /// <summary>
        /// Both variants close the ready flow when dismissed; the variant with the link also
        /// switches to the deck formation content of the card box tab when the positive button is
        /// chosen, after CloseReady has run.
        /// </summary>
        private void ShowNotAvailableDeckAlert(bool toEditDeckIfNotAvailable)
        {
            var title = "練習バトル";
            var message = !toEditDeckIfNotAvailable
            ? "練習バトルで使用できるデッキがありません。"
            : "練習バトルで使用できるデッキがありません。デッキ編成でデッキを作成してください。";

            if (toEditDeckIfNotAvailable)
            {
                // デッキ編成へのリンク付き
                var alert = new PositiveEmphasisAlert(title, message, "デッキ編成へ", "閉じる", (sender, index) => {
                    CloseReady();
                    if (sender.IsSelectPositive)
                    {
                        MainSceneHelper.SelectTab(TabContent.CARD_BOX, Content.DECK_FORMATION);
                    }
                }); 
                alert.ShowAt(CameraHelper.AlertLayer, "sfx_sys005");

            }
            else
            {
                Alert.Create(CameraHelper.AlertLayer, title, message, (alert, index) => {
                    CloseReady();
                }, "閉じる", "sfx_sys005");
            }
        }
    }
}
