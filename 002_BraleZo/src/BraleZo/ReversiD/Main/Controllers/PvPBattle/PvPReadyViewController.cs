/*
 * Runs the PvP matchmaking flow, from choosing a search type until the battle starts. It owns a
 * PvPReadyNavigationController that shows each screen and a PvPReady object for the matchmaking
 * logic, and it reacts to events from both. Search pushes the first screen for a PvP type. A
 * search result either starts an automatic match with the first opponent or lists opponents to
 * invite. Invitations, deck requests and completion events then push confirm, connecting, battle
 * info or completed screens until BattleHelper.MoveToPvPBattle is called. Failures go through
 * PushReadyFailure and cancels through CancelPvPReady, while the battle area, a deck reserved
 * before searching and the near-friend ticket are shared between steps.
 */
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Alerts;
using BraleZo.ReversiD.Main.Events;
using BraleZo.ReversiD.Main.Helpers;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Main.PvP;
using BraleZo.ReversiD.Main.Views.PvPBattle;
using LitJson;
using pumpkin.display;
using System;
using UnityEngine;
using BraleZo.ReversiD.Assets;

namespace BraleZo.ReversiD.Main.Controllers.PvPBattle
{
    /// <summary>
    /// PvPReady(対戦者を選択するアレ) のビュー作成と、サーバーとの通信を行うコントローラ.
    /// </summary>
    public class PvPReadyViewController : AppViewController
    {
        #region private member variables

        /// <summary>
        /// Countdown handed to the connecting screen while linking up with an opponent.
        /// </summary>
        const int TIMEOUT_SECONDS_CONNECTING = 30;

        /// <summary>
        /// Countdown handed to the invite screen after this side has invited an opponent.
        /// </summary>
        const int TIMEOUT_SECONDS_INVITE = 30;

        /// <summary>
        /// Shorter window given to the player to answer an incoming invitation.
        /// </summary>
        const int TIMEOUT_SECONDS_INVITE_CONFIRM = 15;

        /// <summary>
        /// Time allowed on the battle info screen to pick a deck when none was reserved.
        /// </summary>
        const int TIMEOUT_SECONDS_BATTLE_INFO = 30;

        /// <summary>
        /// Ticket from a near-friend (FN) search result; kept until LeaveFriendNearTicket sends the
        /// leave request and clears it.
        /// </summary>
        string mFriendNearTicket = null;

        #endregion
        #region private instance variables

        /// <summary>
        /// PvPReady Navigation.
        /// </summary>
        PvPReadyNavigationController mNavController;

        /// <summary>
        /// PvPReady の共通処理.
        /// </summary>
        PvPReady mPvPReady;

        /// <summary>
        /// PvP フレンドご指名.
        /// </summary>
        ImmutableBattleAreaModel mBattleArea;

        /// <summary>
        /// Deck chosen on the select-deck screen before a CM or CS search. While set, a deck
        /// request is answered without asking, and completion shows the completed screen first.
        /// Search, Disappear and an interrupting manual invitation clear it.
        /// </summary>
        ImmutableCardDeckModel mReservedDeck;

        #endregion
        #region constructor

        /// <summary>
        /// コンストラクタ.
        /// </summary>
        /// <param name="container">このコントローラが管理する Viewの親 Container.</param>
        public PvPReadyViewController(DisplayObjectContainer container, MainTabBarController tabBarController) : base(container)
        {

            // Navigation is created before PvPReady, and Destroy tears them down in the reverse
            // order.
            CreateNavigationController(tabBarController);

            SetUpPvPReady();
        }

        #endregion

        #region public event methods

        /// <summary>
        /// Starts with an empty handler so it can be raised without checking for subscribers; it
        /// carries true on Appear and false on Disappear.
        /// </summary>
        public static event EventHandler<PvPReadyEventArgs> PvPReadyEvent = (sender, args) => { };

        #endregion

        #region public method

        /// <summary>
        /// ビューが表示されているかどうか.
        /// </summary>
        /// <value><c>true</c> if appeared; otherwise, <c>false</c>.</value>
        public bool Appeared
        {
            get;
            private set;
        }

        /// <summary>
        /// 対戦待ちフェーズに入っているかどうか.
        /// </summary>
        /// <value><c>true</c> if running ready proccess; otherwise, <c>false</c>.</value>
        public bool RunningReadyProccess
        {
            // Read from PvPReady, so it is only usable before Destroy sets mPvPReady to null.
            get { return mPvPReady.RunningReadyProccess; }
        }

        /// <summary>
        /// ビュー表示.
        /// </summary>
        /// <param name="animated">アニメーション.</param>
        /// <param name="destinationContent">このコントローラが登場した際の、遷移元のコンテンツID</param>
        public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
        {
            // Appear is reached from Search, PushConnecting and PushReadyFailure; the flag turns
            // repeat calls into no-ops, so the navigation appears and the event fires once per
            // showing.
            if (Appeared)
            {
                return;
            }
            Appeared = true;
            
            base.Appear(animated, destinationContent);

            mNavController.Appear(animated, destinationContent);

            PvPReadyEvent(this, new PvPReadyEventArgs(true));
        }

        /// <summary>
        /// ビュー非表示.
        /// </summary>
        /// <param name="animated">アニメーション.</param>
        public override void Disappear(bool animated)
        {
            Appeared = false;

            base.Disappear(animated);

            // Pops the navigation back to its root so the next Appear starts from a clean stack.
            mNavController.PopToTopViewController(Content.UNKNOWN);
            mNavController.Disappear(animated);

            // A pending near-friend ticket is released whenever the screen closes.
            LeaveFriendNearTicket();

            // Hands the device sleep timeout back to the system setting.
            Screen.sleepTimeout = SleepTimeout.SystemSetting;

            // リソースを開放
            LinkageSWF.UnloadSwf(LinkageSWF.PVP_READY, true);

            PvPReadyEvent(this, new PvPReadyEventArgs(false));

            // Battle area and reserved deck are cleared so the next Search starts without them.
            mBattleArea = null;

            mReservedDeck = null;
        }

        /// <summary>
        /// このコントローラを / このコントローラが管理する Viewを破棄.
        /// </summary>
        public override void Destroy()
        {
            Appeared = false;

            DestroyPvPReady();

            DestroyNavigationController();

            base.Destroy();
        }

        /// <summary>
        /// AUTHライブイベントを送信.
        /// </summary>
        public void AuthLiveIfValid()
        {
            // While PvPReady reports a ready process in progress, no AUTH live event is sent.
            if (mPvPReady.RunningReadyProccess)
            {
                return; // バトルの対戦待機中.
            }

            AuthLive();
        }

        /// <summary>
        /// 対戦待ちフェーズを終了.
        /// </summary>
        public void Leave()
        {
            mPvPReady.Leave();
        }

        /// <summary>
        /// 対戦者をマッチングイベントを送信.
        /// </summary>
        public void Search(PvPReadyType type, ImmutableBattleAreaModel battleArea)
        {
            // Shows the screen first (a no-op if it is already shown), then records the area
            // before any screen is pushed, so the CS deck callback can later read mBattleArea.Id.
            Appear(true, Content.UNKNOWN);

            mReservedDeck = null;

			mBattleArea = battleArea;

			// FD, FN, FL and QU go straight to a search screen; CM and CS first ask for a deck
			// through PushSelectDeck.
			switch (type)
            {
				case PvPReadyType.FD: // フレンドご指名.
					mNavController.PushSearchFriendDirect();
                    break;
				case PvPReadyType.FN: // フレンド近距離.
					mNavController.PushSearchFriendNear();
                    break;
				case PvPReadyType.FL: // フレンドリスト.
					mNavController.PushSearchFriendList();
                    break;
                case PvPReadyType.CM: // クラスマッチ.
                    PushSelectDeck(PvPReadyType.CM);
                    break;
				case PvPReadyType.QU: // すぐバトル.
					mNavController.PushSearchQuickBattle();
                    break;
                case PvPReadyType.CS: // コロシアム.
                    PushSelectDeck(PvPReadyType.CS);
                    break;
				default:
					Debug.LogError("Invalid pvp type.\n" + type);
                    break;
            }
        }
        #endregion

        #region private method

        /// <summary>
        /// 自動マッチング対象か、検索するPvP種別かどうか
        /// </summary>
        /// <returns>The matching pvp type.</returns>
        /// <param name="pvpType">Pvp type.</param>
        bool IsAutoMatchingPvPType(PvPReadyType pvpType)
        {
            // 自動マッチングのタイプは、CM, QU, CS
            return pvpType == PvPReadyType.CM ||
                   pvpType == PvPReadyType.CS ||
                   pvpType == PvPReadyType.QU;
        }

        /// <summary>
        /// AUTHライブイベントを送信.
        /// </summary>
        void AuthLive()
        {
            mPvPReady.AuthLive();
        }

        void CreateNavigationController(MainTabBarController tabBarController)
        {
            // Each navigation handler ends in CancelPvPReady, PushReadyFailure or
            // PushSearchResult.
            mNavController = new PvPReadyNavigationController(mContainer_mc, tabBarController);
            mNavController.CancelSearchEvent += OnNavigationCancelSearch;
            mNavController.CancelInviteEvent += OnNavigationCancelInvite;
            mNavController.CloseEvent += OnCloseReady;
            mNavController.SearchEvent += OnNavigationSearchResult;
            mNavController.FailureEvent += OnNavigationFailure;
        }

        void DestroyNavigationController()
        {
            mNavController.CancelSearchEvent -= OnNavigationCancelSearch;
            mNavController.CancelInviteEvent -= OnNavigationCancelInvite;
            mNavController.SearchEvent -= OnNavigationSearchResult;
            mNavController.FailureEvent -= OnNavigationFailure;
            mNavController.Destroy();
        }

        void SetUpPvPReady()
        {
            // Matchmaking progress from PvPReady arrives only through these events.
            mPvPReady = new PvPReady();
            mPvPReady.ReadyCompleteEvent += OnReadyCompleteEvent;
            mPvPReady.ConfirmInviteEvent += OnConfirmInviteEvent;
            mPvPReady.ConfirmDeckEvent += OnConfirmDeckEvent;
            mPvPReady.OpponentLeaveEvent += OnOpponentLeaveEvent;
            mPvPReady.OpponentRejectEvent += OnOpponentRejectEvent;
            mPvPReady.APIErrorEvent += OnAPIErrorEvent;
            mPvPReady.ActionErrorEvent += OnActionErrorEvent;
        }

        void DestroyPvPReady()
        {
            mPvPReady.ReadyCompleteEvent -= OnReadyCompleteEvent;
            mPvPReady.ConfirmInviteEvent -= OnConfirmInviteEvent;
            mPvPReady.ConfirmDeckEvent -= OnConfirmDeckEvent;
            mPvPReady.OpponentLeaveEvent -= OnOpponentLeaveEvent;
            mPvPReady.OpponentRejectEvent -= OnOpponentRejectEvent;
            mPvPReady.ActionErrorEvent -= OnActionErrorEvent;
            mPvPReady.Destroy();
            mPvPReady = null;
        }

        void PushSelectDeck(PvPReadyType type)
        {
            // The first callback stores the chosen deck and then pushes the matching search; the
            // back and error callbacks both cancel the whole flow.
            mNavController.PushSelectDeck(type, (ImmutableCardDeckModel deck) =>
            {
                mReservedDeck = deck;

                switch (type)
                {
                    case PvPReadyType.CM:
                        mNavController.PushSearchClassMatch();
                        break;
                    case PvPReadyType.CS:
                        // Uses the area recorded by Search; the colosseum search is tied to that
                        // area's Id.
                        mNavController.PushSearchColosseum(mBattleArea.Id);
                        break;
                    default:
                        Debug.LogError("Invalid PvPReadytype. must be PvPReadyType.CM or PvPReadyType.CS");
                        Debug.LogError(type);
                        break;
                }
            }, () =>
            {
                CancelPvPReady();
            },
            () =>
            {
                CancelPvPReady();
            });
        }

        /// <summary>
        /// 失敗を Navigationに Pushする
        /// </summary>
        /// <param name="reason">Reason.</param>
        void PushReadyFailure(PvPFailureReason reason)
        {
            // Order: show the screen, release any near-friend ticket, unlock input, push the
            // failure screen, then send AuthLive.
            Appear(true);

            LeaveFriendNearTicket();

            MainScene.Instance.Unlock();

            mNavController.PushReadyFailure(reason);

            AuthLive();
        }

        /// <summary>
        ///対戦相手検索結果をNavigationに Pushする
        /// </summary>
        /// <param name="opponents">Opponents.</param>
        void PushSearchResult(PvPReadyType type, ImmutablePvPBattleOpponentListModel opponents, APIError apiError)
        {
            Debug.Log("対戦相手検索結果表示.\n");
            // An API error cancels the flow, unlocks input and shows the error on the alert layer;
            // nothing is pushed.
            if (apiError != null)
            {
                CancelPvPReady();

                MainScene.Instance.Unlock();

                AlertsFactory.CreateAPIError(CameraHelper.AlertLayer, apiError);
            }
            else if (IsAutoMatchingPvPType(type) && opponents.Count > 0)
            {
                // For CM, CS and QU with at least one result, the first opponent is taken without
                // asking: an NPC goes straight to battle through PvPReady, and anyone else is
                // invited. An empty auto-matching result falls through to the list branch below.
                ImmutablePvPBattleOpponentModel opponent = opponents[0];
                if (opponent.IsNPC)
                {
                    mPvPReady.BattleToNPC(opponent, type);
                }
                else
                {
                    Invite(opponent, type);
                }
            }
            else
            {
                // The FN ticket is kept so it can be released when the list is left or the flow
                // ends.
                if (type == PvPReadyType.FN)
                {
                    // フレンド近距離取得時の Ticketを保存.
                    mFriendNearTicket = opponents.Ticket;
                }

                // Choosing an opponent invites them; the second callback runs Search again with
                // the type picked there, first releasing the FN ticket when an FN list is being
                // left.
                mNavController.PushOpponentList(type, opponents, (ImmutablePvPBattleOpponentModel opponent) =>
                {
                    Invite(opponent, type);
                }, (PvPReadyType pvpReadyType) =>
                {
                    if (type == PvPReadyType.FN)
                    {
                        LeaveFriendNearTicket();
                    }
                    Search(pvpReadyType, mBattleArea);
                });
            }
        }

        /// <summary>
        /// 対戦者を自身に Invite.
        /// </summary>
        /// <param name="opponent">Opponent.</param>
        void Invite(ImmutablePvPBattleOpponentModel opponent, PvPReadyType type)
        {
            // PvPReady returns false when it cannot start inviting; the alert then shows the
            // result of ValidatePlay as the reason, and closing it cancels.
            bool isInvited = mPvPReady.Invite(opponent, type);

            if (isInvited)
            {
                mNavController.PushInvite(TIMEOUT_SECONDS_INVITE, type);
            }
            else
            {
                Alert.Create(mView_mc.stage, "バトル", "バトルの準備を開始できません。時間をおいてお試しください。\n" + "[Reason: " + PvPReadyHelper.ValidatePlay() + "]",
                             (alert, index) =>
                {
                    CancelPvPReady();
                },
                "閉じる", SE_MAIN.DIALOG);
            }
        }

        /// <summary>
        /// 対戦者と接続中のアニメーションを表示.
        /// このアニメーション中はClose不可.
        /// </summary>
        void PushConnecting(PvPReadyType type)
        {
            Appear(true);
            // The connecting screen counts down TIMEOUT_SECONDS_CONNECTING for the given type.
            mNavController.PushConnecting(TIMEOUT_SECONDS_CONNECTING, type);
        }

        /// <summary>
        /// バトル準備中止.
        /// </summary>
        void CancelPvPReady()
        {
            // The AUTH live event goes out before Disappear pops the navigation and raises
            // PvPReadyEvent(false).
            AuthLive();
            Disappear(true);
        }

        /// <summary>
        /// フレンド近距離の対戦者検索チケットを破棄.
        /// </summary>
        void LeaveFriendNearTicket()
        {
            // There is nothing to release unless an FN search stored a ticket.
            if (mFriendNearTicket == null)
            {
                return;
            }

            Debug.LogWarning("FriendNearTicket leaved.\n" + mFriendNearTicket);

            // Sends the leave request with the session and the stored ticket, then forgets the
            // ticket so the request is sent only once.
            PvPBattleNearSearchLeaveAPI.Send(UserManager.Instance.Session,
                                              mFriendNearTicket);

            mFriendNearTicket = null;
        }

        void OnCloseReady(object sender, PvPReadyNavigationCloseEventArgs args)
        {
            Debug.Log("閉じる選択.\n");
            CancelPvPReady();
        }

        void OnNavigationCancelInvite(object sender, PvPReadyNavigationCancelInviteEventArgs args)
        {
            Debug.Log("対戦相手招待をキャンセル.\n");

            CancelPvPReady();
        }

        void OnNavigationCancelSearch(object sender, PvPReadyNavigationCancelSearchEventArgs args)
        {
            Debug.Log("対戦相手検索をキャンセル.\n");

            CancelPvPReady();
        }

        // 対戦相手検索の結果の受け取り
        void OnNavigationSearchResult(object sender, PvPReadyNavigationSearchEventArgs args)
        {
            // Forwards the event's fields unchanged; PushSearchResult decides between the error,
            // auto-match and list paths.
            PushSearchResult(args.Type, args.OpponentList, args.APIError);
        }

        // 失敗イベント
        void OnNavigationFailure(object sender, PvPReadyNavigationFailureEventArgs args)
        {
            Debug.Log("対戦相手のマッチングに失敗.\n");
            PushReadyFailure(args.Reason);
        }

        // 相手から挑戦状を受けた時.
        void OnConfirmInviteEvent(System.Object sender, PvPReadyConfirmInviteEventArgs args)
        {
            DumpPvPReadyEvent(args);

            // An invitation of an auto-matching type is accepted at once, with the connecting
            // screen shown first.
            if (IsAutoMatchingPvPType(args.PvPType))
            {
                PushConnecting(args.PvPType);
                mPvPReady.Accept(true);
                return;
            }

            // A manual invitation that arrives during an auto-matching search abandons that search
            // and its reserved deck before asking the player.
            if (IsAutoMatchingPvPType(mNavController.PvPType))
            {
                Debug.LogError("今すぐバトル or クラスマッチ or コロシアムで検索中の場合は中止.\n" + mNavController.PvPType);

                mNavController.PopToTopViewController(Content.UNKNOWN);
                mReservedDeck = null;
            }

            // The player has TIMEOUT_SECONDS_INVITE_CONFIRM seconds. On accept the connecting
            // screen is pushed before Accept(true); on reject Accept(false) is sent before the
            // flow is cancelled.
            mNavController.ShowInviteConfirm(args.Opponent, args.PvPType, TIMEOUT_SECONDS_INVITE_CONFIRM,
                                             (bool accepted, PvPReadyType type) =>
                                             {
                                                 if (accepted)
                                                 {
                                                     PushConnecting(type);
                                                 }

                                                 mPvPReady.Accept(accepted);

                                                 if (!accepted)
                                                 {
                                                     CancelPvPReady();
                                                 }
                                             }
                                            );
        }

        //自身から挑戦者の DeckIdを送信
        void OnConfirmDeckEvent(System.Object sender, PvPReadyConfirmDeckEventArgs args)
        {
            DumpPvPReadyEvent(args);

            // With a deck reserved on the select-deck screen, it is sent at once and the method
            // returns before the ticket release below.
            if (mReservedDeck != null)
            {
                PushConnecting(args.PvPType);
                mPvPReady.SetOwnDeck(mReservedDeck);
                return;
            }
            else
            {
                // Otherwise the player picks a deck on the battle info screen within
                // TIMEOUT_SECONDS_BATTLE_INFO seconds; its failure callback is reported as an API
                // error.
                mNavController.PushBattleInfo(args.PvPType, TIMEOUT_SECONDS_BATTLE_INFO,
                                              args.BoardId,
                                              args.Opponent,
                                              () =>
                                              {
                                                  PushReadyFailure(PvPFailureReason.API_ERROR);
                                              },
                                              (ImmutableCardDeckModel deck) =>
                                              {
                                                  mPvPReady.SetOwnDeck(deck);
                                              }
                                             );
            }

            // Reached only on the battle info path; with the opponent settled, any pending
            // near-friend ticket is released.
            LeaveFriendNearTicket();
        }

        // 挑戦者からの退出イベント.
        void OnOpponentLeaveEvent(System.Object sender, PvPReadyOpponentLeaveEventArgs args)
        {
            DumpPvPReadyEvent(args);

            // The failure screen names the opponent leaving as the reason.
            PushReadyFailure(PvPFailureReason.EXIT_OPPONENT);
        }

        // 挑戦者からの断りイベント.
        void OnOpponentRejectEvent(System.Object sender, PvPReadyOpponentRejectEventArgs args)
        {
            DumpPvPReadyEvent(args);

            PushReadyFailure(PvPFailureReason.REJECTED);
        }

        // PvPReady成立.
        void OnReadyCompleteEvent(System.Object sender, PvPReadyCompleteEventArgs args)
        {
            DumpPvPReadyEvent(args);

            // Runs twice when a deck was reserved. The first call clears mReservedDeck and pushes
            // the completed screen, whose callback calls this handler again with the same args.
            // The second call sees null and moves to the battle.
            if (mReservedDeck != null)
            {
                mReservedDeck = null;
                mNavController.PushReadyCompleted(args.ReadyType, () =>
                    {
                        OnReadyCompleteEvent(this, args);
                    });
            }
            else
            {
                // Passes everything the battle needs, including the area kept from Search.
                BattleHelper.MoveToPvPBattle(args.Play, args.ReadyType, args.OwnDeck, args.OpponentDeck, args.Opponent, args.IsHost, args.BoardId,
                                             args.MatchingTimeSeconds, mBattleArea);
            }
        }

        // API 失敗イベント.
        void OnAPIErrorEvent(System.Object sender, PvPReadyAPIErrorEventArgs args)
        {
            DumpPvPReadyEvent(args);

            // 画面を操作できるようにする.
            MainScene.Instance.Unlock();

            // Closing the alert does nothing; the failure screen pushed next is what the player
            // continues from, and PvPReady is left afterwards.
            AlertsFactory.CreateAPIError(CameraHelper.PvPReadyLayer, args.APIError, (alert, index) =>
            {
                // NOP
            });

            PushReadyFailure(PvPFailureReason.API_ERROR);
            mPvPReady.Leave();
        }

        // アクション失敗イベント.
        void OnActionErrorEvent(System.Object sender, PvPReadyActionErrorEventArgs args)
        {
            DumpPvPReadyEvent(args);
            // The status enum is passed as text and only shown in debug mode.
            AlertPvPReadyEvent(args.Status.ToString(), args.Message);
            mPvPReady.Leave();
        }

        /// <summary>
        /// バトル準備失敗アラートを表示.
        /// </summary>
        void AlertPvPReadyEvent(String status, String description)
        {
            // The failure screen is pushed before the alert, so the alert sits over it; closing
            // the alert cancels the whole flow.
            PushReadyFailure(PvPFailureReason.UNKNOWN);

            // In debug mode the status is appended in brackets, giving "description\n[status]";
            // otherwise only the description is shown.
            String message = StaticData.Instance.EnabledDebugMode == false ? description
                   : description + "\n[" + status + "]";

            Alert.Create(CameraHelper.PvPReadyLayer, "バトル準備", message,
                         (alert, index) =>
                         {
                             CancelPvPReady();
                         },
                         "閉じる", SE_MAIN.DIALOG);
        }

        void DumpPvPReadyEvent(System.Object args)
        {
            // Logs each PvPReady event as a warning, with the text of its arguments.
            Debug.LogWarning("----- PvPReadyEventを受信. -----\n" + args);
        }
        #endregion
    }
}
