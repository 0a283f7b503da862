/*
 * Runs the battle scene as a Unity component and decides how each battle begins. Awake seeds the
 * Prev fields and, for a human PvP opponent, subscribes to disconnect events. Start frees memory
 * and prepares shared resources, then picks one entry path: a recovery quest, a suspended PvP
 * result shown from the END state, or a fresh start from START_UP. Each path creates a
 * BattleState, which Update then drives every frame. Between battles, Reset copies HP, battle,
 * environment, rewards and atlas difference out of the current GameMaster, and GameStart() builds
 * the next GameMaster from them. OnDestroy tears down the shared static systems.
 */
using System;
using System.Linq;
using UnityEngine;

using TouchScript.Gestures;
using TouchScript.Layers;

using BraleZo.ReversiD.Battles.Models;
using BraleZo.ReversiD.Battles.Views;
using BraleZo.ReversiD.Battles.Event;
using BraleZo.ReversiD.Battles.Presentations;
using BraleZo.ReversiD.Stages;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Presentations;
using BraleZo.ReversiD.PvPs;
using BraleZo.ReversiD.Services;
using BraleZo.ReversiD.Skills;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;
using BraleZo.ReversiD.Bridge;

namespace BraleZo.ReversiD.Battles
{
    /// <summary>
    /// BattleView のエントリークラス
    /// </summary>
    public class BattleMain : MonoBehaviour {

        public static readonly string BOSS_UID = "BOSS";

        /// <summary>
        /// バトルのステート管理
        /// </summary>
        private BattleState state;

        /// <summary>
        /// 直前のバトル終了時のHP
        /// </summary>
        private int prevHP;

        /// <summary>
        /// 直前のバトルで利用したピースアトラスの差分
        /// </summary>
        private PieceAtlasDifference prevPieceAtlasCache;

        #region プロパティ
        /// <summary>
        /// BattleView.GameMaster
        /// </summary>
        /// <value></value>
        public GameMaster GameMaster { get; set; }

        /// <summary>
        /// 他視点カメラ
        /// </summary>
        /// <value></value>
        public GameObject OtherCam { get; private set; }

        /// <summary>
        /// ベース視点の入力遮断レイヤー
        /// </summary>
        /// <returns></returns>
        public static FullscreenLayer FullscreenLayer { get; private set; }

        /// <summary>
        /// バックグラウンド中かどうか
        /// </summary>
        /// <value></value>
        public static bool IsBackgroundApp { get; private set; }

        /// <summary>
        /// バトル開始前のスナップショット
        /// </summary>
        public static BattleSnapShoot PvPSnapShoot { get; set; }

        /// <summary>
        /// プレイ中の最新のバトル
        /// </summary>
        public Battle PrevBattle { get; private set; }

        /// <summary>
        /// プレイ中の直前に利用したバトル環境
        /// </summary>
        public BattleInitialInfo PrevBattleEnv { get; private set; }

        /// <summary>
        /// プレイ中の直前に利用したバトル報酬データ
        /// </summary>
        private RewardRegistry PrevRewardRegistry { get; set; }

        /// <summary>
        /// プレイヤーが接続失敗
        /// </summary>
        /// <value></value>
        public bool IsPlayerOffline { get; private set; }

        /// <summary>
        /// 対戦相手が接続失敗
        /// </summary>
        /// <value></value>
        public bool IsOpponentOffline { get; private set; }

        /// <summary>
        /// メモリ容量削減時に FPSView に警告する．
        /// PvPのときのみ
        /// </summary>
        /// <value></value>
        public bool WarningMonoHeap {
            // Write-only: the value goes to the FPSView on the same GameObject, and the setter
            // does nothing when no FPSView is attached.
            set {
                var fps = gameObject.GetComponent<FPSView>();
                if(fps != null) {
                    fps.WarningMonoHeap = value;
                }
            }
        }

        #endregion

        #region ライフサイクル

        /// <summary>
        /// Init
        /// </summary>
        private void Awake() {
            FPSManager.ChangeFPS(FPS.LOW);

            // Four-sample anti-aliasing is set everywhere except Android, and OnDestroy sets it
            // back to 0 under the same platform check.
            if(Application.platform != RuntimePlatform.Android) {
                QualitySettings.antiAliasing = 4;
            }

            OtherCam = GameObject.Find("OtherCam");

            // These Prev fields are what GameStart() reads to build a GameMaster, so they are
            // given starting values before any battle begins.
            PrevBattle = new Battle();
            PrevBattleEnv = MainBattleBridge.ClearTempBattleEnv();
            PrevRewardRegistry = new RewardRegistry();

            // An NPC opponent counts as offline from the start, so no disconnect handlers are
            // needed; otherwise ListenOfflineEvent subscribes only when the game mode is PvP and a
            // play server exists.
            if(PvP.Instance.IsOpponentNPC) {
                IsOpponentOffline = true;
            } else {
                ListenOfflineEvent();
            }
        }

        /// <summary>
        /// Start
        /// </summary>
        private void Start() {

            // Clears the font pool and unused assets, then collects garbage twice with a wait for
            // finalizers in between, so objects freed by finalizers are also reclaimed in the
            // second pass.
            BitmapFontMCPool.Instance.ClearAll();
            Resources.UnloadUnusedAssets();
            System.GC.Collect();
            System.GC.WaitForPendingFinalizers();
            System.GC.Collect();
            UniSWFUtils.Initialize(string.Empty);
            BattleEmbededResourceLoader.Initialize();

            // The layer is stored in a static property so other code can reach it, and it starts
            // disabled.
            FullscreenLayer = GameObject.Find("TouchScript").GetComponent<FullscreenLayer>();
            FullscreenLayer.enabled = false;

            BattleAnimationScheduler.Initialize();

            BattleKPI.ClearBattleKPIs();

            // 復帰クエストが必須の明確な理由がある場合
            if(BattleRecovery.IsRequiredRecoveryQuest) {
                // The early return skips both the PvP result path and StartFromBegin, so no
                // BattleState is created here and Update does nothing until one is set.
                ApplicationUtils.RemoveIndicator();
                var cmd = BattleTransition.Instance;
                cmd.ResetStatus();
                BattleRecovery.RecoveryQuest(this, true);
                return;
            }

            // PvP途中で中断しているかどうか
            if(ApplicationSettings.IsGameModePvP && PvPSnapShoot != null) {
                Debug.Log("[Recovery] PvPの結果表示");
                // The static snapshot is cleared before use, so a later Start cannot resume it
                // again. The snapshot is marked as a recovery that starts at END, and the battle
                // returns to BATTLE_TOP.
                var seesion = PvPSnapShoot;
                PvPSnapShoot = null;
                seesion.Mode = SnapShootMode.RECOVERY;
                seesion.StartAt = State.END;
                GameMaster = seesion.GameMaster;
                MainBattleBridge.SetBattleToMain(BattleToMain.BATTLE_TOP);
                StartFromEndState(seesion);
            } else {
                // ここまできたら復帰しない
                StartFromBegin();
            }
        }

        // 中断したスナップショットからバトルを再開する。
        // ステートの処理は完了後でも、StartRecovery() 前に行う GameMaster の設定次第ではバトル前から再開する
        public void StartRecovery(GameMaster gameMaster, BattleSnapShoot snapshoot) {
            // The Prev fields come from the snapshot's GameMaster, but the gameMaster argument
            // becomes the active one. SetBattleToMain must come after PrevBattleEnv is set because
            // it reads that field.
            PrevBattleEnv = snapshoot.GameMaster.BattleEnv;
            PrevRewardRegistry = snapshoot.GameMaster.RewardRegistry;
            GameStart(gameMaster);
            SetBattleToMain();

            // 降参で終了しているときはすぐに終了する
            if(snapshoot.GameMaster.Battle.Result == BattleResult.GIVEUP) {
                StartFromEndState(snapshoot);
            } else if(gameMaster.CheckEndOfGame()) {
                // HPチェックは行わず、すぐに勝敗画面
                StartFromEndState(snapshoot);
            } else {
                StartFromBegin(snapshoot);
            }
        }

        /// <summary>
        /// 中断したスナップショットからバトルを再開する
        /// </summary>
        /// <param name="snapshoot"></param>
        public void StartRecovery(BattleSnapShoot snapshoot) {
            // バトル終了から開始する
            if(snapshoot.IsStartupOnMultipleBattleStage) {
                // On a multi-battle stage the battle is moved on to the next one, and the current
                // HP is kept in prevHP so GameStart() can carry it over when that battle requests
                // HP recovery.
                snapshoot.GameMaster.Battle.NextBattle();
                prevHP = snapshoot.GameMaster.PlayersDeck.CurrentHP;
            }

            PrevBattleEnv = snapshoot.GameMaster.BattleEnv;
            PrevBattle = snapshoot.GameMaster.Battle;
            PrevRewardRegistry = snapshoot.GameMaster.RewardRegistry;
            prevPieceAtlasCache = snapshoot.GameMaster.PieceAtlasDifference;
            // Called after PrevBattleEnv is assigned, because the transition target depends on it.
            SetBattleToMain();
            StartFromBegin(snapshoot);
        }

        /// <summary>
        /// スナップショットから1ターン目から開始する
        /// </summary>
        /// <param name="snapshoot"></param>
        private void StartFromBegin(BattleSnapShoot snapshoot = null) {
            // A new BattleState is made on every call; a null snapshot means a fresh battle with
            // nothing to restore.
            state = new BattleState(this, snapshoot);
            state.ChangeState(State.START_UP);
        }

        /// <summary>
        /// スナップショットから終了画面まで再開する
        /// </summary>
        /// <param name="snapshoot"></param>
        private void StartFromEndState(BattleSnapShoot snapshoot = null) {
            state = new BattleState(this, snapshoot);
            state.ChangeState(State.END);
        }

        /// <summary>
        /// バトル終了後の遷移先を設定
        /// </summary>
        private void SetBattleToMain() {
            // An event environment returns to EVENT. Any other environment, or a null one, returns
            // to BATTLE_MAP.
            var to = PrevBattleEnv != null && PrevBattleEnv.IsEvent ? BattleToMain.EVENT : BattleToMain.BATTLE_MAP;
            MainBattleBridge.SetBattleToMain(to);
        }

        /// <summary>
        /// Update
        /// </summary>
        private void Update() {
            // state stays null until Start or a StartRecovery overload sets it.
            if(state != null) {
                state.Update();
            }
        }

        /// <summary>
        /// 後片付け
        /// </summary>
        private void OnDestroy() {
            if(Application.platform != RuntimePlatform.Android) {
                QualitySettings.antiAliasing = 0;
            }

            BattleAudioBank.UnoadAll();
            Views.PlayerUI.Dispose();
            Views.EnemyUI.Destroy();

            BattleObjectPool.Destroy();
            WorldScene.DestroyWorld();
            TurnStartDisplay.Destroy();
            BackstagePresentation.Destroy();
            CharaDetailPresentation.DestroyAll();
            BossAction.Destroy();
            PlayerAction.Destroy();
            SkillDisplayPresentation.Destroy();
            SkillDisplayPresentation.UnloadAllSkillNames();
            SkillPresentation.Destroy();
            ComboablePresentation.Dispose();
            LightsManager.Destroy();

            PieceAtlas.DestroyAtlases();
            ParticleManager.Destroy();
            Blink.DestroyEngine();

            BitmapFontMCPool.Instance.ClearAll();
            BattleWarmup.Destroy();

            PenetrateEffect.Destroy();
            DamageDisplay.OnLastDmgDispDestroied = null;
            if(TouchEventMediator.Instance != null) {
                TouchEventMediator.Instance.Destroy();
            }
            if(BattleEndTouchEventMediator.Instance != null) {
                BattleEndTouchEventMediator.Instance.Destroy();
            }

            NetworkReachabilityChecker.Destroy();
            // Reset runs before the fields below are cleared: it copies data out of GameMaster,
            // destroys it and nulls it.
            Reset();
            // 以下の処理では破棄されないので手動で破棄する
            GameMaster = null;
            FullscreenLayer = null;
            PvPSnapShoot = null;
            PrevBattle = null;
            PrevBattleEnv = null;
            DeckRegistry.Instance.Destroy();

            PvP.Instance.Destroy();
            BuffRegistry.Destroy();
            BattleState.Destroy();

            MainBattleBridge.ClearAll();
            BattleEmbededResourceLoader.ClearAll();
            SpecialCellLoader.ClearAll();
            UniSWFUtils.ClearAll();
            UnListenOfflineEvent();
            // Final sweep after every system above has released its objects: coroutines are
            // stopped, assets unloaded and garbage collected twice with a finalizer wait in
            // between.
            UnityUtils.StopCoroutineAll();
            Resources.UnloadUnusedAssets();
            System.GC.Collect();
            System.GC.WaitForPendingFinalizers();
            System.GC.Collect();
        }

        private void OnApplicationPause(bool pauseStatus) {
            // Stored statically so other code can check whether the app is in the background; the
            // same flag also suspends or resumes PvP.
            IsBackgroundApp = pauseStatus;
            ApplicationUtils.Resume(pauseStatus);
            PvP.Instance.Suspend(pauseStatus);
        }

        private void OnApplicationQuit() {
            // Unity5 のEditor対策
            PvP.Instance.Destroy();
        }
        #endregion

        #region 再利用向け設定変更メソッド
        /// <summary>
        /// バトル環境をリセットする
        /// </summary>
        public void Reset() {
            // The board controller is torn down and the summons registry reinitialized even when
            // no GameMaster exists.
            BattleState.DestroyBoardCntrl();
            SummonsRegistory.Initialize();

            // Copies what the next battle needs from the current GameMaster before destroying it.
            // prevHP is only updated when a player deck exists, so otherwise the previous value
            // stays.
            if(GameMaster != null) {
                if(GameMaster.PlayersDeck != null) {
                    prevHP = GameMaster.PlayersDeck.CurrentHP;
                }

                PrevBattle = GameMaster.Battle;
                PrevBattleEnv = GameMaster.BattleEnv;
                PrevRewardRegistry = GameMaster.RewardRegistry;
                prevPieceAtlasCache = GameMaster.PieceAtlasDifference;

                GameMaster.Destroy();
            }

            GameMaster = null;
        }

        /// <summary>
        /// 直前のバトル環境でバトルを開始する
        /// </summary>
        public void GameStart() {
            Debug.Log("[Recovery] 通常GameStart");
            // Rebuilds a GameMaster entirely from the Prev fields that Reset or StartRecovery
            // filled in.
            GameMaster = new GameMaster(PrevBattle, PrevBattleEnv, PrevRewardRegistry, prevPieceAtlasCache);

            var battleID = GameMaster.Battle.BattleID;
            var deck = DeckRegistry.Instance.GetDeck(PlayerType.PLAYER, battleID);

            // HP carries over only when the battle asks for it and prevHP is positive, and it is
            // capped at the deck's original total. For example, prevHP 120 with an original total
            // of 100 gives 100; prevHP 0 leaves the deck's HP unchanged.
            if(GameMaster.Battle.ReqRecoverHP && prevHP > 0) {
                deck.CurrentHP = Mathf.Min(prevHP, deck.OriginalTotalHP);
            }

            var oDeck = DeckRegistry.Instance.GetDeck(PlayerType.OPPONENT, battleID);
            var boardID = GameMaster.BattleEnv.GetEnv(battleID).BoardId;
            // Characters preset on this battle's board are removed from the opponent's deck before
            // initialization.
            var fixedCharaIDs = GameMaster.Board.PresetCharacterIndexes(boardID);
            if(fixedCharaIDs.Length > 0) {
                // 最初のデッキをもとに作るのでコピーが必要
                oDeck = DeckRegistry.Instance.GetDeck(PlayerType.OPPONENT, battleID);
                oDeck.RemovePresetCards(fixedCharaIDs);
            }

            // Both decks are set up before Initialize, and the font cache is built from the
            // initialized GameMaster.
            GameMaster.Initialize(deck, oDeck);
            BattleWarmup.CreateFontCache(GameMaster);
            BattleVoice.Initialize();
        }

        /// <summary>
        /// 外部から受け取ったGameMasterでバトルを開始する
        /// </summary>
        public void GameStart(GameMaster gameMaster) {
            // Unlike the overload with no arguments, this one does no deck, HP or font-cache
            // setup; it only installs the given GameMaster and initializes voices.
            Debug.Log("[Recovery] 復元したGameMasterでGameStart");
            // PvPの途中再開の場合は、保存したGameMasterから復元したGameMasterで再開する
            GameMaster = gameMaster;
            BattleVoice.Initialize();
        }

        #endregion

        #region オフラインイベントの処理

        /// <summary>
        ///  リスナーに登録する
        /// </summary>
        void ListenOfflineEvent() {
            // Subscribes only in PvP mode and only when a play server exists.
            if(ApplicationSettings.IsGameModePvP && PvP.Instance.PlayServer != null) {
                PvP.Instance.PlayServer.DisconnectPlayerHandler += new EventHandler<DisconnectPlayerEventArgs>(OnDisconnectPlayer);

                PvP.Instance.PlayServer.DisconnectOpponentHandler += new EventHandler<DisconnectOpponentEventArgs>(OnDisconnectOpponent);
            }
        }

        /// <summary>
        /// リスナーを解除
        /// </summary>
        public void UnListenOfflineEvent() {
            if(ApplicationSettings.IsGameModePvP && PvP.Instance.PlayServer != null) {
                // A new delegate can be removed because C# compares delegates by target and
                // method, so each call removes the handler added in ListenOfflineEvent.
                PvP.Instance.PlayServer.DisconnectPlayerHandler -= new EventHandler<DisconnectPlayerEventArgs>(OnDisconnectPlayer);
                PvP.Instance.PlayServer.DisconnectOpponentHandler -= new EventHandler<DisconnectOpponentEventArgs>(OnDisconnectOpponent);
            }
        }

        /// <summary>
        /// プレイヤーがオフラインになった時の処理
        /// </summary>
        protected virtual void OnDisconnectPlayer(object sender, DisconnectPlayerEventArgs e) {
            // Nothing in this class sets this flag back to false.
            IsPlayerOffline = true;
        }

        /// <summary>
        /// 対戦相手がオフラインになった時の処理
        /// </summary>
        protected virtual void OnDisconnectOpponent(object sender, DisconnectOpponentEventArgs e) {
            // Also set in Awake for NPC opponents; nothing in this class sets it back to false.
            IsOpponentOffline = true;
        }

        #endregion
    }
}
