/*
 * Runs the quest battle setup as one serial coroutine chain: an optional battle-start view, the
 * board definition fetch (skipped when coming from the intro), deck building for both sides, game
 * start, battle BGM, preset characters on a first load, a summon cache rebuild on recovery, stamp
 * proxy setup, the battle-start API call, the first-time bonus, and finally the state change. Each
 * step waits for the previous one, so decks exist before StartGame and GameMaster exists before
 * the later steps read it. The static OpponentHP carries a captured opponent HP into StartGame,
 * which applies it and clears it; TearDown clears it too.
 */
using BraleZo.ReversiD.Bridge;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.PvPs;
using BraleZo.ReversiD.Skills;
using BraleZo.ReversiD.Views;
using System.Collections;
using UniLinq;
using System.Collections.Generic;
using UnityEngine;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Presentations;
using BraleZo.ReversiD.Assets;

namespace BraleZo.ReversiD.Models
{
    /// <summary>
    /// Startupの後にこのStateに遷移する。
    /// ＧａｍｅＭａｓｔｅｒのスタンバイ、対戦者の設定、プレゼンテーションの準備を行う。
    /// 次のStateはSimulationの状態によって、SimulationかStepTurnのいずれか。
    /// </summary>
    public class QuestState : BattleState, IBattleState
    {
        public QuestState(BattleMain main, BattleSnapShoot recoveryInfo = null) : base(main, recoveryInfo)
        {
        }

        /// <summary>
        /// Static, so the value outlives this state instance. Zero means "nothing captured";
        /// StartGame only applies values above zero.
        /// </summary>
        public static int OpponentHP { get; set; }

        #region Lifecycle Callback methods

        public override void Start()
        {
            // With no recovery info, a fresh QUEST snapshot is used, so later steps can read
            // RecoveryState and record snapshots without null checks.
            _snapshoot = _snapshoot ?? new BattleSnapShoot(GameMode.QUEST);

            // Steps wrapped in Lazy or Func are evaluated only when their turn comes, which is why
            // they can use the GameMaster created by StartGame; the plain calls
            // (ShowBattleStartView, GetPlayers, ShowFirstTimeBonus) build their routines
            // immediately.
            UnityUtils.StartCoroutine(Routine2.Serial(
                //Battle Start
                ShowBattleStartView(),
                //get GameQuestBoardDef
                MainBattleBridge.FromIntro ? Routine2.Empty() : MainBattleBridge.GetGameQuestBoardDef(),
                //populate Players
                GetPlayers(),
                //start game
                Routine2.Func(StartGame),
                //play bgm
                Routine2.Lazy(() => BattleBGM.PlayBattleBGM(_main.GameMaster)),
                //set presetCard
                (Routine2.Lazy(() => IsFirstLoadingEachBattle ? Routine2.Lazy(() => BoardArrangement.SetPresetCharacter(_main.GameMaster)) : Routine2.Empty())),
                //loop summon task
                Routine2.Func(LoopSummonTask),
                //initialize stamp proxy
                Routine2.Func(() => _main.GameMaster.BattleEnv.InitializeStampProxy()),
                //CallAPI
                Routine2.Lazy(CallAPI),
                //戦闘開始時に初戦チャレンススタンプ挙動
                ShowFirstTimeBonus(),
                //next
                Routine2.Func(NextState)));
        }

        /// <summary>
        /// True only outside PvP and only for retry, startup or next-battle recovery states; it
        /// decides whether preset characters are placed on the board.
        /// </summary>
        bool IsFirstLoadingEachBattle { get { return !ApplicationSettings.IsGameModePvP && _snapshoot != null && (_snapshoot.RecoveryState == RecoveryState.RETRY_RECOVERING || _snapshoot.RecoveryState == RecoveryState.START_UP || _snapshoot.RecoveryState == RecoveryState.NEXT_BATTLE_RECOVERING); } }

        IEnumerator ShowBattleStartView()
        {
            if (ApplicationSettings.IsGameModeFirstPlay)
            {
                return Routine2.Empty();
            }
            // The start view is shown only when the player piece atlas is null or the previous
            // battle's TryCount is above 1; otherwise this step does nothing.
            if (!(PieceAtlas.Atlas_player == null
                || _main.PrevBattle != null && _main.PrevBattle.TryCount > 1))
            {
                return Routine2.Empty();
            }

            ApplicationUtils.RemoveIndicator();
            var prevBattleEnv = _main.PrevBattleEnv;
            // The stage number is the last dash-separated part of StageID, e.g. "3-12" gives 12; a
            // null or empty StageID gives 0.
            return Routine2.Serial(
                BattleStartView.Create(
                    prevBattleEnv.AreaEnv,
                    prevBattleEnv.AreaID,
                    !string.IsNullOrEmpty(prevBattleEnv.StageID) ? int.Parse(new List<string>(prevBattleEnv.StageID.Split(new[] { '-' })).Last()) : 0,
                    prevBattleEnv.AreaName ?? string.Empty,
                    prevBattleEnv.StageName ?? string.Empty,
                    prevBattleEnv.IsEvent
                    ),
            Routine2.Lazy(() => BattleStartView.Instance.Show()));
        }

        IEnumerator GetPlayers()
        {
            // When recovering, no decks are built here.
            if (IsRecovering){ yield break; }

            ImmutableDeckModel player = null, opponent = null;
            // It is the initial build when the registry holds no enemy decks yet.
            var isInitialBuild = !DeckRegistry.Instance.HasEnemyDecks;
            var battleId = _main.PrevBattle.BattleID;
            // The player deck (true) and the opponent deck (false) are built with the same
            // environment and battle ID, and each is delivered through its callback.
            MainBattleBridge.BuildDeck(_main.PrevBattleEnv, battleId, true, isInitialBuild,
                (ImmutableDeckModel p) => { player = p; });
            MainBattleBridge.BuildDeck(_main.PrevBattleEnv, battleId, false, isInitialBuild,
                (ImmutableDeckModel p) => { opponent = p; });
            // Polls once per frame until both callbacks have delivered a deck; if either never
            // arrives, this step and the whole chain never finish.
            while (player == null || opponent == null) { yield return null; }
        }

        void StartGame()
        {
            //リトライ、リカバリはBattleStart遷移の直後にゲームを開始する。
            if (_snapshoot.IsRecovering && _snapshoot.IsRetryWithComsumedStartDust)
            {
                //初期配置カードがAIにより攻撃され戦闘が開始する事があるため。
                OpponentHP = _snapshoot.GameMaster.OpponentsDeck.CurrentHP;

                // The opponent HP is captured before GameStart and reapplied after it, so whatever
                // happens to the initial cards at startup does not change the restored HP.
                _main.GameStart();
            }
            else if (_snapshoot.IsRecovering && _snapshoot.IsStartupOnMultipleBattleStage)
            {
                // A startup on a multiple-battle stage also starts the game while recovering;
                // other recovery cases skip GameStart.
                _main.GameStart();
            }
            else if (!IsRecovering)
            {
                _main.GameStart();
            }

            // Example: a captured HP of 350 overwrites the opponent deck's CurrentHP after
            // GameStart; 0 leaves it unchanged.
            if (OpponentHP > 0)
            {
                _main.GameMaster.OpponentsDeck.CurrentHP = OpponentHP;
            }

            // Cleared so that a later battle does not inherit the value.
            OpponentHP = 0;

            // GameObject.Find returns only an active object with this exact name; if none is
            // found, nothing is hidden.
            var chatHitArea = GameObject.Find("chatHitArea");
            if (chatHitArea != null)
            {
                chatHitArea.SetActive(false);
            }
        }

        void LoopSummonTask()
        {
            // Only runs on recovery, rebuilding the summon cache from cards already on the board.
            if (!IsRecovering){return;}
            // ToList copies the filled cells before iterating them.
            _main.GameMaster.Board.FilledCells.ToList().ForEach(cell =>
            {
                if (!cell.HasCard){return;}
                var card = cell.Card;
                var primary = card.Skill_Primary;
                var secondary = card.Skill_Secondary;
                SummonsRegistory.AddCacheIfSummonedIsSummoner(primary, secondary, card);
            });
        }

        /// <summary>
        /// Skipped on first play, on recovery, and when the battle has already started.
        /// </summary>
        IEnumerator CallAPI()
        {
            //開始時にAPIを叩き戦闘終了時に通信加重を緩和する
            if (ApplicationSettings.IsGameModeFirstPlay || IsRecovering || _main.GameMaster.Battle.IsStarted)
            {
                return Routine2.Empty();
            }
            // The snapshot is recorded before the call and again on success, so a recovery point
            // exists whether the API succeeds or not.
            _snapshoot.RecordSnapshoot(State.START_QUEST, _main.GameMaster, RecoveryState.NORMAL_RECOVERING, true, false);
            return MainBattleBridge.CallBattleStartAPI(_main.GameMaster,
                () => _snapshoot.RecordSnapshoot(State.START_QUEST, _main.GameMaster, RecoveryState.NORMAL_RECOVERING, true, false),
                (error) =>
                {
                    Debug.LogError(error);
                    // The error is kept on Battle as a new Exception carrying only the message;
                    // this step does not change state because of it.
                    _main.GameMaster.Battle.Error = new System.Exception(error.Message);

                });
        }

        IEnumerator ShowFirstTimeBonus()
        {
            // Wrapped in Func so the reward flag is checked when this step runs, not when Start
            // builds the chain.
            return Routine2.Func(() =>
            {
                if (_main.GameMaster.Battle.HaveChanceFirstPlayReward)
                {
                    if (BattleStartView.Instance != null)
                    {
                        BattleStartView.Instance.ShowFirstTimeBonus();
                    }
                }
            });
        }

        void NextState()
        {
            // An invalid battle goes straight to END; otherwise simulation mode picks SIMULATION
            // and normal play picks STEP_TURN.
            if (_main.GameMaster.Battle.IsInvalidBattle)
            {
                ChangeState(State.END);
                return;
            }
            ChangeState(PvP.Instance.IsSimulation ? State.SIMULATION : State.STEP_TURN);
        }

        public override void TearDown()
        {
            OpponentHP = 0;
        }

        #endregion
    }
}
