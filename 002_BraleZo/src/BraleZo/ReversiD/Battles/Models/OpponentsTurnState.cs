/*
 * Runs the opponent's turn of a battle as one state, from turn-start staging through card draw to
 * placing a piece and handing control to the next state. Start first checks for a pass; otherwise
 * it launches either the PvP routine or the quest routine as a coroutine. Both routines end by
 * making a place command available, and Update polls that command each frame until it holds a
 * move, then calls PutOpponentPiece exactly once. The placement presentation runs as a second
 * coroutine and finishes with NextState. Menu taps reach the state through TouchEventMediator, and
 * TearDown undoes the event subscriptions made during the turn.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;
using BraleZo.ReversiD.AI;
using BraleZo.ReversiD.Bridge;
using BraleZo.ReversiD.Chat;
using BraleZo.ReversiD.PvPs;
using BraleZo.ReversiD.Presentations;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Battles.Event;
using BraleZo.ReversiD.Battles.Models;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Battles.Presentations;
using BraleZo.ReversiD.Battles.Views;
using BraleZo.ReversiD.Battles.Presentations.Pieces;
using BraleZo.ReversiD.Alerts;
using BraleZo.ReversiD.Services;
using pumpkin.display;

namespace BraleZo.ReversiD.Battles.Models
{
    /// <summary>
    /// Battle state for the opponent's turn; as an IColleague it also receives touch messages
    /// relayed by TouchEventMediator.
    /// </summary>
    public class OpponentsTurnState : BattleState, IColleague
    {
        /// <summary>
        /// Set by the PvP server request or by GameAI; Update reads it every frame, so it stays
        /// null until a routine assigns it.
        /// </summary>
        IPlaceCommand placeCommand;
        /// <summary>
        /// Latches once the command has been acted on, so the piece is put only once even though
        /// Update keeps running.
        /// </summary>
        bool receivedCmd;
        /// <summary>
        /// Holds whichever coroutine is active, either the turn routine or the placement
        /// presentation, so Disconnect can stop it.
        /// </summary>
        Routine2 task;
        /// <summary>
        /// Result of UpdateBattleResult taken right after the draw; when true, the turn skips
        /// placement and goes straight to NextState.
        /// </summary>
        bool isBattleEndAfterDraw;
        /// <summary>
        /// Raised by the last damage display's destroy event; in quest mode the presentation waits
        /// on it before changing state.
        /// </summary>
        bool allowNextTurn;
        /// <summary>
        /// Background analysis of the opponent's backstage cards, used in PvP only; it is cleared
        /// after its completion has been awaited.
        /// </summary>
        ComboableWorker comboableWorker;

        /// <summary>
        /// In PvP it subscribes to player disconnects, and TearDown removes that subscription.
        /// </summary>
        public OpponentsTurnState(BattleMain main, BattleSnapShoot recoveryInfo = null) : base(main, recoveryInfo)
        {
            if (ApplicationSettings.IsGameModePvP)
            {
                PvP.Instance.PlayServer.DisconnectPlayerHandler += OnDisconnectPlayer;
                ChatPresentation.Instance.SetStampEnable(MainBattleBridge.GetSettingStamp());
            }
        }

        /// <summary>
        /// Enables interaction, then decides between a pass and a normal turn. Passing happens when
        /// the opponent's deck is empty or no cell can be placed on.
        /// </summary>
        public override void Start()
        {
            DisableMenu();
            StartInteraction();

            EnabledBackHardKey(true);

            TouchEventMediator.Instance.AddColleague(this);

            // Pieces are disabled before the pass dialog opens, so the board cannot be touched
            // while the pass is shown.
            if (_gameMaster.OpponentsDeck.IsEmpty)
            {
                StopAllInteraction();

                ShowPassDialog();
            }
            else
            {
                if (!_gameMaster.HasOpponentPuttableCell)
                {
                    StopAllInteraction();

                    ShowPassDialog();

                    return;
                }
                else
                {
                    // The routine is stored in task before it starts, so a later Disconnect can
                    // stop it.
                    Action start = () =>
                    {
                        task = (ApplicationSettings.IsGameModePvP) ? PvPTask() : QuestTask ();
                        UnityUtils.StartCoroutine(task);
                    };

                    start();
                }
            }
        }

        /// <summary>
        /// PvP order: NPC chat check, turn-start banner, asset warmup, then draw. After that it
        /// either ends the turn or asks the server for the opponent's move. Routine2.Lazy puts off
        /// the isBattleEndAfterDraw check until the draw has set it.
        /// </summary>
        Routine2 PvPTask()
        {
            return Routine2.Serial
            (
                Routine2.Func(() => NPCChatProxy.Instance.CheckCondition(_gameMaster)),
                ShowTurnStart(),
                WarmupTurn(),
                DrawTask(),
                Routine2.Lazy
                (
                    ()=>
                    {
                        // If the draw decided the battle, TurnCount is still advanced and
                        // NextState runs after a 1 second pause instead of placing a piece.
                        if(isBattleEndAfterDraw)
                        {
                            _gameMaster.TurnCount += 1;
                            return Routine2.Then(1f, Routine2.Func(NextState));
                        }

                        return Routine2.Serial
                        (
                            ChatPresentation.Instance.ShowNPCChat(_gameMaster),
                            Routine2.Func(() =>
                            {
                                // A reservation command is created first and then filled
                                // asynchronously by the server call; Update picks it up once
                                // HasCommand is true.
                                placeCommand = new PlaceRsvCommand();
                                UnityUtils.StartCoroutine(PvP.Instance.Game_Opponent(placeCommand));
                            })
                        );
                    }
                )
            );
        }

        /// <summary>
        /// Quest order: optional boss dialogue when BattleID is 1, staging with warmup and draw,
        /// then the AI picks a move while the NPC chat plays.
        /// </summary>
        Routine2 QuestTask()
        {
            // Taken when the routine is built, before the draw, so the staging layout follows the
            // turn on which it started.
            bool isFirstTurn  = _gameMaster.TurnCount == 1;

            // Subscribed on every call and removed in TearDown; it lets the post-placement wait in
            // WaitAllowNextState end.
            DamageDisplay.OnLastDmgDispDestroied += OnLastDmgDispDestroied;

            return Routine2.Serial
            (
                //boss用
                _gameMaster.Battle.BattleID == 1 ? Routine2.Lazy(BossSerif) : Routine2.Empty(),
                StagingTask(isFirstTurn),
                Routine2.Lazy (()=>
                {
                    // Called inside Lazy so the chat condition sees the board after the draw, not
                    // when the routine was built.
                    NPCChatProxy.Instance.CheckCondition(_gameMaster);

                    if(isBattleEndAfterDraw)
                    {
                        _gameMaster.TurnCount += 1;
                        return Routine2.Then(1f, Routine2.Func(NextState));
                    }

                    return Routine2.Serial
                    (
                        Routine2.Func(()=>
                        {
                            // The AI delivers its choice through the callback, which replaces
                            // placeCommand for Update to consume.
                            GameAI.PutPiece
                            (
                                _gameMaster,
                                (cmd) =>
                                {
                                    placeCommand = cmd;
                                }
                            );
                        }),
                        Routine2.Lazy (()=>
                        {
                            return ChatPresentation.Instance.ShowNPCChat(_gameMaster);
                        })
                    );
                })
            );
        }

        /// <summary>
        /// The player type is ignored; any last damage display destroyed allows the next turn.
        /// </summary>
        void OnLastDmgDispDestroied(PlayerType type)
        {
            allowNextTurn = true;
        }

        /// <summary>
        /// On the first turn the banner comes after warmup and draw. Later turns show the banner
        /// first, then warm up, then play the banner's exit in parallel with the draw.
        /// </summary>
        IEnumerator StagingTask(bool isFirstTurn)
        {
            Routine2 warmuper;
            if(isFirstTurn)
                warmuper = Routine2.Serial
                (
                    WarmupTurn(),
                    DrawTask(),
                    ShowTurnStart ()
                );
            else
            {
                TurnStartDisplay staging = TurnStartDisplay.Create(PlayerType.OPPONENT, _gameMaster.OpponentsRegion);
                warmuper = Routine2.Serial
                (
                    staging.ShowIn(false),
                    WarmupTurn(),
                    Routine2.Parallel
                    (
                        staging.ShowOut(false),
                        DrawTask()
                    )
                );
            }

            return warmuper;
        }

        IEnumerator ShowTurnStart ()
        {
            return Routine2.Lazy
            (
                () =>
                {
                    return TurnStartDisplay.Create
                    (
                        PlayerType.OPPONENT,
                        _gameMaster.OpponentsRegion
                    ).Show (false);
                }
            );
        }

        /// <summary>
        /// Draws for the opponent's region, records whether the battle is already decided, and in
        /// PvP waits for the combo analysis of the new backstage.
        /// </summary>
        IEnumerator DrawTask()
        {
            return Routine2.Serial
            (
                Routine2.Lazy(() => _gameMaster.Draw(_gameMaster.OpponentsRegion, BattleContext.NORMAL)),
                Routine2.Func(() => isBattleEndAfterDraw = _gameMaster.UpdateBattleResult()),
                ApplicationSettings.IsGameModePvP ? RegisterOpponentsBSPiece() : Routine2.Empty()
            );
        }

        IEnumerator RegisterOpponentsBSPiece()
        {
            return Routine2.Serial
            (
                Routine2.Func(StartComboable),
                WaitComboableWorker()
            );
        }

        /// <summary>
        /// Snapshots the game with Clone so the worker thread does not read the live model while
        /// the main thread keeps changing it.
        /// </summary>
        public void StartComboable()
        {
            List<ICard> opponentsBS = _gameMaster.OpponentsDeck.BackStage.Entries;

            // A null entries list would leave the worker with nothing to analyse, so it fails
            // loudly here.
            if (opponentsBS == null)
                throw new Exception("Comboable analysis start failed since cards were null.");

            comboableWorker = new ComboableWorker
            (
                _gameMaster.Clone(),
                opponentsBS
            );

            // Runs on a thread-pool thread; only IsComp is read back on the main thread.
            ThreadPool.QueueUserWorkItem
            (
                (obj) =>
                {
                    comboableWorker.DoWork();
                }
            );
        }

        /// <summary>
        /// Returns at once if no worker was started or it has already finished. Otherwise it polls
        /// once per frame and drops the reference when the worker is done.
        /// </summary>
        public IEnumerator WaitComboableWorker()
        {
            if (comboableWorker == null)
                yield break;
            else if (comboableWorker.IsComp)
                yield break;

            while (!comboableWorker.IsComp)
            {
                yield return null;
            }

            comboableWorker = null;
        }

        /// <summary>
        /// Collects the cards whose assets should be instantiated ahead of use: the backstage
        /// entries, except in first-play mode where the list starts empty.
        /// </summary>
        IEnumerator WarmupTurn()
        {
            MutableDeckModel playerDeck = _gameMaster.OpponentsDeck;

            // Outside first-play mode this is the backstage's own Entries list, so the Add below
            // puts restCard into that list.
            List<ICard> warmuppers = (ApplicationSettings.IsGameModeFirstPlay)
                ? new List<ICard>()
                : _gameMaster.OpponentsDeck.BackStage.Entries;

            // The first rest card is included only from turn 3 onward; for example, with TurnCount
            // 2 restCard stays null.
            ICard restCard = (_gameMaster.TurnCount > 2 && playerDeck.HasRestCard)
                ? playerDeck.RestCards[0]
                : null;

            if (restCard != null)
                warmuppers.Add(restCard);

            return Routine2.Lazy
            (
                () =>
                {
                    return Routine2.Serial
                    (
                        UnloadUnusedAssets(),
                        BattleWarmup.PreInstantiate
                        (
                            _gameMaster.Battle.BattleID,
                            warmuppers,
                            _gameMaster.OpponentsRegion,
                            false
                        ),
                        ApplicationSettings.IsGameModeFirstPlay
                            ? BattleWarmup.WarmUp_BasicPaticles()
                            : Routine2.Empty()
                    );
                }
            );
        }

        /// <summary>
        /// Starts Unity's asynchronous unload and yields one frame at a time until it reports
        /// isDone.
        /// </summary>
        IEnumerator UnloadUnusedAssets()
        {
            AsyncOperation async = Resources.UnloadUnusedAssets();
            while (!async.isDone)
            {
                yield return null;
            }
        }

        /// <summary>
        /// Stops the running coroutine and disables interaction after the base disconnect handling.
        /// </summary>
        internal override void Disconnect(string message = null)
        {
            base.Disconnect(message);

            if(task != null)
                task.Stop();

            StopAllInteraction();
        }

        /// <summary>
        /// Polls each frame for a usable command and, after a timeout, falls back to GameAI.
        /// </summary>
        public override void Update()
        {
            if (receivedCmd) return;

            if (placeCommand == null) return;

            // The flag is reset first, so one timeout triggers at most one AI fallback.
            if (placeCommand.IsTimeout)
            {
                placeCommand.IsTimeout = false;
                if (!placeCommand.HasCommand)
                {
                    // Runs only when the timed-out command has no move, for example when the
                    // server never answered.
                    GameAI.PutPiece
                    (
                        _gameMaster,
                        (cmd) =>
                        {
                            placeCommand = cmd;
                        }
                    );
                }
            }

            if (!placeCommand.HasCommand) return;

            // Set before PutOpponentPiece, so later frames return early even while the
            // presentation is still running.
            receivedCmd = true;

            PutOpponentPiece();
        }

        /// <summary>
        /// Subscribes the tap handler each time it runs; DisableMenu and DestroyColleague
        /// unsubscribe it.
        /// </summary>
        void EnableMenu()
        {
            EnemyUI eui = EnemyUI.Instance as EnemyUI;

            if (eui == null)
                return;

            eui.EnableMenu();
            eui.MenuHitArea.Tapped += OnTapMenuButtonHandler;
        }

        void DisableMenu()
        {
            // Outside PvP the menu is left as it is, matching StartInteraction, which enables it
            // only in PvP.
            if (!ApplicationSettings.IsGameModePvP)
                return;

            EnemyUI eui = EnemyUI.Instance as EnemyUI;

            if (eui == null)
                return;

            eui.DisableMenu();
            eui.MenuHitArea.Tapped -= OnTapMenuButtonHandler;
        }

        /// <summary>
        /// Carries out the received command: looks up the card by its unique id, plays the
        /// placement, removes the backstage piece, records a recovery snapshot, then runs the
        /// presentation.
        /// </summary>
        void PutOpponentPiece()
        {
            DisableMenu();
            CloseBattleMenu();

            MutableDeckModel opponentsDeck = _gameMaster.OpponentsDeck;

            ICard card = opponentsDeck.BackStage.GetCardByUqId(placeCommand.UqId);

            // The command's UqId is also written as the selected index of the enemy backstage.
            BackstagePresentation.EnemyBS.SelectedIndex = placeCommand.UqId;

            try
            {
                IEnumerator presentation = _gameMaster.PutPiece
                (
                    _gameMaster.OpponentsRegion,
                    card,
                    placeCommand.Col,
                    placeCommand.Row,
                    BattleContext.NORMAL
                );

                BackstagePresentation.EnemyBS.BattleUI
                    .RemoveBackStagePiece (card.UqId);

                // In quest mode the snapshot is recorded as the player's turn, so recovery resumes
                // after this move; in PvP it is recorded as the opponent's turn.
                if (ApplicationSettings.IsGameModeQuest)
                    _snapshoot.RecordSnapshoot
                    (
                        State.PLAYERS_TURN,
                        _gameMaster,
                        RecoveryState.NORMAL_RECOVERING,
                        true,
                        true
                    );
                else
                    _snapshoot.RecordSnapshoot
                    (
                        State.OPPONENT_TURN,
                        _gameMaster,
                        RecoveryState.NORMAL_RECOVERING,
                        true,
                        true
                    );

                // If PutPiece or recording throws, the error is logged and the battle is
                // disconnected, so the turn does not hang.
                StartPresentation(presentation);
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogError(e);
                Disconnect();
            }
        }

        /// <summary>
        /// The presentation, the optional wait for damage displays and the state change run in that
        /// order, so NextState sees the board after the placement.
        /// </summary>
        void StartPresentation(IEnumerator presentation)
        {
            task = Routine2.Serial
            (
                presentation,
                Routine2.Lazy(WaitAllowNextState),
                Routine2.Func
                (
                    ()=>
                    {
                        CloseBattleMenu();
                        StopInteraction();
                        NextState();
                    }
                )
            );

            UnityUtils.StartCoroutine(task);
        }

        IEnumerator WaitAllowNextState()
        {
            // PvP does not wait for damage displays; only quest mode blocks on allowNextTurn.
            if(ApplicationSettings.IsGameModePvP)
                yield break;

            while(!allowNextTurn)
            {
                yield return null;
            }
        }

        private void OnTapMenuButtonHandler(object sender, EventArgs e)
        {
            SendMessage(new TouchScriptMessage(BattleUIEvent.TapMenuButton, this, sender, e));
        }

        /// <summary>
        /// Ignored unless the menu sprite currently accepts mouse input, so taps while the menu is
        /// disabled do nothing.
        /// </summary>
        void OnDownMenu()
        {
            EnemyUI eui = (EnemyUI.Instance as EnemyUI);

            if (!(eui.MenuBtn as pumpkin.display.Sprite).mouseEnabled)
                return;

            StopAllInteraction();

            // The first callback runs dse, which gives up only in quest mode; the second restores
            // interaction when the menu closes.
            _menuCntrl.Show(() => dse(),BackToBattleView);
        }

        void BackToBattleView()
        {
            StartInteraction();
        }

        /// <summary>
        /// Pieces are always re-enabled; menu and chat only in PvP.
        /// </summary>
        void StartInteraction()
        {
            if (ApplicationSettings.IsGameModePvP)
            {
                EnableMenu();
                ChatPresentation.EnabledAll();
            }

            PieceInteractionProxy.Instance.SetEnabledAllPiece(new PieceMessage(_gameMaster, true));
        }

        /// <summary>
        /// Also hides the character detail view, so no detail panel remains open over a disabled
        /// board.
        /// </summary>
        void StopAllInteraction()
        {
            StopInteraction();
            CharaDetailPresentation.Hide();
            PieceInteractionProxy.Instance.SetEnabledAllPiece(new PieceMessage(_gameMaster, false));
        }

        void StopInteraction()
        {
            DisableMenu();
        }

        /// <summary>
        /// Confirming the dialog runs the pass presentation and then NextState, which picks between
        /// the end state and the player's turn.
        /// </summary>
        void ShowPassDialog()
        {
            MainBattleBridge.CreatePassDialog
            (
                string.Empty,
                "相手はパスです",
                (sender, result) =>
                {
                    UnityUtils.StartCoroutine
                    (
                        Routine2.Serial
                        (
                            _gameMaster.Pass(BattleContext.NORMAL),
                            Routine2.Func(NextState)
                        )
                    );
                }
             );
        }

        /// <summary>
        /// Removes the damage-display and touch subscriptions and the back key handler. In PvP it
        /// also removes the disconnect handler, unless the server is already gone.
        /// </summary>
        public override void TearDown()
        {
            DamageDisplay.OnLastDmgDispDestroied -= OnLastDmgDispDestroied;

            TouchEventMediator.Instance.RemoveColleague(this);
            EnabledBackHardKey(false);

            CloseBattleMenu();

            if (ApplicationSettings.IsGameModePvP)
            {
                if(PvP.Instance.PlayServer == null)
                    return;

                PvP.Instance.PlayServer.DisconnectPlayerHandler -= OnDisconnectPlayer;
            }
        }

        /// <summary>
        /// A decided battle goes to END; otherwise play passes to the player's turn.
        /// </summary>
        void NextState()
        {
            if (_gameMaster.UpdateBattleResult())
            {
                ChangeState(State.END);
            }
            else
            {
                ChangeState(State.PLAYERS_TURN);
            }
        }

        /// <summary>
        /// The back key is ignored while an alert is shown.
        /// </summary>
        protected override void OnBackHardKeyEvent (object sender, HardKeyBackEventArgs args)
        {
            if (Alert.IsActive)
                return;

            // A null _boardCntrl leads to opening the menu; otherwise the battle menu is closed
            // and interaction is resumed.
            if (_boardCntrl == null)
            {
                OnDownMenu ();
            }
            else
            {
                CloseBattleMenu ();
                BackToBattleView ();
            }
        }

        /// <summary>
        /// Always true, so the mediator delivers every message to this state.
        /// </summary>
        public bool Receivable
        {
            get { return true; }
        }

        public void SendMessage(ITouchMessage message = null)
        {
            TouchEventMediator.Instance.Listen(message);
        }

        /// <summary>
        /// Only the menu tap and destroy events are handled; all other touch events are ignored.
        /// </summary>
        public void Receive(ITouchMessage message)
        {
            if (message.TouchEvent == BattleUIEvent.TapMenuButton)
            {
                OnDownMenu();
            }
            else if (message.TouchEvent == BattleUIEvent.Destroy)
            {
                DestroyColleague();
            }
        }

        /// <summary>
        /// Leaves the mediator and detaches the menu tap handler when the enemy UI still exists.
        /// </summary>
        public void DestroyColleague()
        {
            TouchEventMediator.Instance.RemoveColleague(this);

            EnemyUI eui = EnemyUI.Instance as EnemyUI;

            if (eui == null)
                return;

            eui.MenuHitArea.Tapped -= OnTapMenuButtonHandler;

        }

        void dse()
        {
            if(ApplicationSettings.IsGameModeQuest)
                ChangeState (State.GIVEUP);
        }
    }
}
