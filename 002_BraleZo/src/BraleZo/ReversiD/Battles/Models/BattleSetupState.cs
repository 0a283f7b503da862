/*
 * Builds and runs the setup sequence that prepares one battle before play begins, then hands
 * control to the first turn state. Start resets leftover UI and starts two coroutines. The first
 * binds a loading view. The second is a long Routine2.Serial chain of load, warm-up, UI-building,
 * recovery and reveal steps, which ends in NextState choosing the turn state. Most step builders
 * check the game mode (first play, quest, how-to-battle, PvP) and whether a snapshot is being
 * recovered, and return Routine2.Empty() when a step does not apply. The fields carry state
 * between steps: leader textures loaded early are used by the start views at the end, and the
 * progress view is filled in stages up to 1. In PvP the constructor subscribes to player
 * disconnects, and TearDown must run to unsubscribe and destroy the PvP loading container.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.AssetBundles;
using BraleZo.ReversiD.Battles.Event;
using BraleZo.ReversiD.Battles.Presentations;
using BraleZo.ReversiD.Battles.Presentations.Pieces;
using BraleZo.ReversiD.Battles.Views;
using BraleZo.ReversiD.Bridge;
using BraleZo.ReversiD.Chat;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Presentations;
using BraleZo.ReversiD.PvPs;
using BraleZo.ReversiD.Services;
using BraleZo.ReversiD.Skills;
using BraleZo.ReversiD.Stages;
using BraleZo.ReversiD.Utils;
using pumpkin.display;
using UnityEngine;

namespace BraleZo.ReversiD.Battles.Models {
    public class BattleSetupState : BattleState, IBattleState {
        /// <summary>
        /// The whole setup chain, kept so Disconnect can stop the remaining steps.
        /// </summary>
        private Routine2 nextStateTask;
        /// <summary>
        /// The coroutine that binds progressView. Start sets it only outside first play, and
        /// NextState stops it.
        /// </summary>
        private IEnumerator setupProgressTask;
        private IProgressView progressView;
        /// <summary>
        /// Set only by PvPProgress. TearDown destroys it and clears it.
        /// </summary>
        private PvPLoadingView progressViewContainer;
        /// <summary>
        /// Leader textures and ids are filled by LoadBoss and read later by the start views. They
        /// stay unset in quest and how-to-battle modes, where LoadBoss does nothing.
        /// </summary>
        private Texture2D playerLeaderTex;
        private Texture2D opponentLeaderTex;
        private string playersLeaderId;
        private string opponentLeaderId;

        /// <summary>
        /// The PvP disconnect subscription made here is removed in TearDown, which checks the same
        /// mode flag, so the two stay paired.
        /// </summary>
        public BattleSetupState(BattleMain main, BattleSnapShoot snapshoot = null) : base(main, snapshoot) {
            if (ApplicationSettings.IsGameModePvP) {
                PvP.Instance.PlayServer.DisconnectPlayerHandler += OnDisconnectPlayer;
            }
            TouchEventMediator.Instance.Initialize(_gameMaster);
        }

        /// <summary>
        /// Reads as true until the piece atlas has been prepared, so the first-round-only warm-up
        /// and atlas steps run once and are skipped on later waves.
        /// </summary>
        private bool isFirstRound {
            get { return !PieceAtlas.IsPrepared; }
        }


        /// <summary>
        /// This is an iterator method, so the first-play check runs only when the chain reaches
        /// this step, not when Start builds the chain.
        /// </summary>
        private IEnumerator InitializeResources() {
            if (ApplicationSettings.IsGameModeFirstPlay)
                yield break;

            yield return SpecialCellLoader.InitializeExternalResources();
        }

        /// <summary>
        /// Switches the frame rate to high for loading. The chain switches it back to low once
        /// SetupEndTask finishes.
        /// </summary>
        public override void Start() {
            FPSManager.ChangeFPS(FPS.HIGH);
            UniSWFUtils.StopInteraction();
            ResetUI();
            // When recovering, the display starts one turn behind the saved count. For example,
            // TurnCount 5 gives 4. Otherwise it starts at 0.
            TurnStartDisplay.Initialize(IsRecovering ? _gameMaster.TurnCount - 1 : 0);
            PieceInteractionProxy.Instance.SetEnabledAllPiece(new PieceMessage(_gameMaster, false));
            CharaDetailPresentation.Hide();
            SkillDisplayPresentation.Initialize();
            SelectedCellPresentation.Initialize();

            // First play shows no loading view, so no progress binding is started and
            // UpdateProgressView stays a no-op.
            if (!ApplicationSettings.IsGameModeFirstPlay) {
                setupProgressTask = (ApplicationSettings.IsGameModePvP) ? Routine2.Func(PvPProgress) : Routine2.Func(Progress);
                UnityUtils.StartCoroutine(setupProgressTask);
            }

            // When the world scene is not initialized yet, there is no previous board to scroll
            // from, and ScrollStageTask skips the scroll.
            var reqStageBuilding = WorldScene.IsInitialized == false;

            // C# evaluates every argument of this call here, in Start. Helpers with a plain body
            // (CreateUI, WarmupAssets_FirstRound, FirstPlayTask, WarmupAssets_FirstPlayersTurn,
            // PvPAppointTask, SetupEndTask, RecoverHP, ScrollStageTask) make their mode and
            // recovery decisions now. Iterator helpers and the method groups wrapped in
            // Routine2.Lazy are not run here. The progress values passed to UpdateProgressView are
            // fixed markers placed between steps.
            nextStateTask = Routine2.Serial(
                Routine2.FromEnumerator(InitializeResources()),
                ConfusePresentation.Initialize(_gameMaster.ConfusionRegistry, _gameMaster.Board, _gameMaster),
                Routine2.Func(() => ChargePresentation.Initialize(_gameMaster.ChargedValueRegistry)),
                BattleObjectPool.IsInitialized ? Routine2.Empty() : BattleObjectPool.Initialize(_gameMaster.BattleEnv.Waves, !ApplicationSettings.IsGameModePvP),
                Routine2.Lazy(CreateBasicViewAndController),
                Routine2.Parallel(
                    ScrollStageTask(reqStageBuilding),
                    LoadVoice()
                ),
                WarmupAssets_FirstRound(),
                CreateUI(),
                Routine2.Func(() => UpdateProgressView(0.6f)),
                FirstPlayTask(),
                WarmupAssets(),
                Routine2.Func(() => UpdateProgressView(0.7f)),
                Routine2.Lazy(SummonsTask),
                Routine2.Func(() => UpdateProgressView(0.8f)),
                Routine2.Lazy(AtlasInitializeTask),
                Routine2.Func(() => UpdateProgressView(0.75f)),
                Routine2.Lazy(RecoveryTask),
                Routine2.Func(() => UpdateProgressView(0.8f)),
                WarmupAssets_FirstPlayersTurn(),
                Routine2.Func(() => UpdateProgressView(0.9f)),
                IsResumeSequence
                    ? Routine2.Empty()
                    : Routine2.Lazy(() => BoardArrangement.SetActivePresetCharacter(_gameMaster)),
                PvPAppointTask(),
                Routine2.Func(() => UpdateProgressView(0.95f)),
                Routine2.Func(() => _gameMaster.BattleKPI.SetRegion(_gameMaster.PlayersRegion)),
                // Delay
                MakeSureCompleteProgress(),
                // **** ここからユーザーにバトルが見られます ****
                ShowStampHitArea(),
                SetupEndTask(),
                Routine2.Func(() => FPSManager.ChangeFPS(FPS.LOW)),
                ShowPlayersUI(),
                RecoverHP(),
                IsResumeSequence
                    ? Routine2.Serial(
                        BoardArrangement.ShowUpPresetCharacter(_gameMaster),
                        Routine2.Func(() => _snapshoot.DoneSetupBoardArrangement[_gameMaster.Battle.BattleID] = true)
                    )
                    : Routine2.Empty(),
                Routine2.Lazy(NextState)
            );
            // nextStateTask holds the chain and starts it as a coroutine, so the setup runs across
            // frames after Start returns.
            UnityUtils.StartCoroutine(nextStateTask);
        }

        /// <summary>
        /// True only outside PvP, with a snapshot present, when this battle's board arrangement is
        /// not yet marked done or the snapshot is retrying recovery. When true, the chain skips
        /// SetActivePresetCharacter and later runs ShowUpPresetCharacter and marks the arrangement
        /// done.
        /// </summary>
        private bool IsResumeSequence => !ApplicationSettings.IsGameModePvP
                                         && _snapshoot != null
                                         && (
                                             !_snapshoot.IsDoneToSetupBoardArrangement(_gameMaster.Battle.BattleID)
                                             || _snapshoot.RecoveryState == RecoveryState.RETRY_RECOVERING
                                         );

        /// <summary>
        /// Runs in parallel with LoadVoice, so the scroll animation and voice loading overlap.
        /// </summary>
        private IEnumerator ScrollStageTask(bool reqStageBuilding) {
            if (reqStageBuilding)
                return Routine2.Empty();
            // Captures the board instance that exists while Start builds the chain. ScrollStage
            // later reads GameBoardView.Instance again as the current board, after
            // CreateBasicViewAndController has run.
            var prevBoard = GameBoardView.Instance;
            return Routine2.Lazy(() => ScrollStage(prevBoard, _gameMaster.Battle.BattleID, _gameMaster.BattleEnv));
        }

        /// <summary>
        /// The null check on PlayServer keeps the unsubscribe from failing if the server object has
        /// already gone.
        /// </summary>
        public override void TearDown() {
            if (ApplicationSettings.IsGameModePvP && PvP.Instance.PlayServer != null) {
                PvP.Instance.PlayServer.DisconnectPlayerHandler -= OnDisconnectPlayer;
            }

            if (progressViewContainer != null)
                progressViewContainer.Destroy();
            progressViewContainer = null;
        }

        /// <summary>
        /// Returns two steps. The first builds or reuses the enemy and player UIs, HP bars, hit
        /// areas, chat, menu and backstage. The second draws the boss portrait. The boss local is
        /// shared through the closures: it is assigned inside the first step and read by the Lazy
        /// step, which is built only after that assignment.
        /// </summary>
        private IEnumerator CreateUI() {
            ICard boss = null;
            return Routine2.Serial(
                Routine2.Func(() => {
                    if (ApplicationSettings.IsGameModeQuest || ApplicationSettings.IsGameModePvP) {
                        if (_main.OtherCam != null) _main.OtherCam.SetActive(false);
                    }

                    var battleEnv = _gameMaster.BattleEnv;
                    var env = battleEnv.GetMapTYpe(1);

                    LightsManager.Initialize(WorldScene.Lights, WorldScene.Scene.transform);

                    var enemyUI = EnemyUI.Instance as EnemyUI;

                    // An existing EnemyUI instance from a previous wave is reused as is. A new one
                    // is placed at the top centre of the screen and kept hidden until ShowWorld
                    // makes it visible.
                    if (enemyUI == null) {
                        enemyUI = EnemyUI.Create();
                        enemyUI.x = Screen.width/2;
                        enemyUI.y = 0;
                        enemyUI.Env = env;
                        enemyUI.Mode = ApplicationSettings.GameMode;
                        enemyUI.DisableMenu();
                        enemyUI.visible = false;
                    }

                    boss = GetBossCard();
                    enemyUI.BossTribe = boss.Tribe;
                    enemyUI.BossName = boss.Name_JP;
                    enemyUI.StageName = !ApplicationSettings.IsGameModePvP
                        ? _gameMaster.StageNameText
                        : PvP.Instance.OpponentName;

                    // The opponent's HP bar is set up from the deck's current, total and original
                    // total HP through SetupHPBar.
                    SetupHPBar(_gameMaster.OpponentsDeck, () => enemyUI.Hpbar, PlayerType.OPPONENT);
                    BossAction.Initialize(enemyUI,
                        LinkageSWF.CreateMovieClip(LinkageSWF.BATTLE_ENEMY_UI, "enemyGuide"));

                    var playerUI = PlayerUI.Instance as PlayerUI;
                    // A new PlayerUI is anchored at the bottom centre, because y is set to
                    // Screen.height.
                    if (playerUI == null) {
                        playerUI = PlayerUI.Create();
                        playerUI.x = Screen.width/2;
                        playerUI.y = Screen.height;
                        playerUI.Env = env;
                        playerUI.visible = false;
                    }

                    PlayerAction.Initialize(playerUI,
                        LinkageSWF.CreateMovieClip(LinkageSWF.BATTLE_PLAYER_UI, "playerGuide"));

                    SetupHPBar(_gameMaster.PlayersDeck, () => playerUI.Hpbar, PlayerType.PLAYER);
                    // Each HP bar is linked to the other so either side can refer to its opposite.
                    playerUI.Hpbar.Opposite = enemyUI.Hpbar;
                    enemyUI.Hpbar.Opposite = playerUI.Hpbar;

                    if (ApplicationSettings.IsGameModePvP) {
                        // The PvP timer area spans the full width and the vertical band between
                        // the two guide ranges. For example, enemy guide y 100 and player guide y
                        // 900 give a rect at y 100 with height 800.
                        var maxRect = new Rect(0, enemyUI.GuideRange.y, Screen.width,
                            playerUI.GuideRange.y - enemyUI.GuideRange.y);
                        RemainTime.Create(maxRect);
                        ThinkingDisplay.Create();
                    }

                    HitAreaLayout.LayoutBackStagePieceHitArea(playerUI, PieceInteractionProxy.Instance.HitAreas);

                    ChatPresentation.Instance.Initialize(_gameMaster);

                    // In PvP the chat hit area is laid out against the player UI, and stamps start
                    // disabled. ShowStampHitArea later sets the stamp open button from the user
                    // setting.
                    if (ApplicationSettings.IsGameModePvP) {
                        HitAreaLayout.LayoutChatHitArea(playerUI, GameObject.Find("chatHitArea"));
                        ChatPresentation.Instance.SetStampEnable(false);
                    }
                    HitAreaLayout.LayoutMenuHitArea(enemyUI, GameObject.Find("menuHitArea"));

					BuildBattleMenu(_gameMaster.BattleEnv);

                    // Quest and how-to-battle modes pass the battle id and waves to the menu. PvP
                    // uses the parameterless form, and first play leaves the menu uninitialized.
                    if (ApplicationSettings.IsGameModeQuest || ApplicationSettings.IsGameModeHowToBattle)
                        _menuCntrl.Initialize(_gameMaster.Battle.BattleID, _gameMaster.BattleEnv.Waves);
                    else if (ApplicationSettings.IsGameModePvP)
                        _menuCntrl.Initialize();

                    BattleUIParticle.Initialize();
                    BackstagePresentation.Initialize(_gameMaster, playerUI, enemyUI);

                    // The backstage is restored only when recovering past the first turn, since
                    // turn 1 has no backstage history.
                    if (IsRecovering && _gameMaster.TurnCount > 1)
                        BackstagePresentation.Recovery(_gameMaster);

                    // When the last damage display is destroyed, the HP bar views are corrected.
                    DamageDisplay.OnLastDmgDispDestroied = CorrectHpBarView;
                }),
                Routine2.Lazy(() => boss == null ? Routine2.Empty() : ((EnemyUI) EnemyUI.Instance).DrawBoss(boss.Id)));
        }

        /// <summary>
        /// Clears the UI left over from a previous wave before any new setup, then asks Unity to
        /// unload assets that nothing references anymore.
        /// </summary>
        private void ResetUI() {
            if (PlayerUI.Instance != null)
                PlayerUI.Instance.Reset();
            if (EnemyUI.Instance != null)
                EnemyUI.Instance.Reset();

            if (BackstagePresentation.PlayerBS != null)
                BackstagePresentation.PlayerBS.DestroyAllEntried();
            if (BackstagePresentation.EnemyBS != null)
                BackstagePresentation.EnemyBS.DestroyAllEntried();

            Resources.UnloadUnusedAssets();
        }

        #region WarmupAssets

        /// <summary>
        /// Used only in first play. The opening-battle SWF bundles are skipped when arriving from
        /// the intro. SetUpSituation is deferred until its step is reached.
        /// </summary>
        private IEnumerator FirstPlayTask() {
            if (!ApplicationSettings.IsGameModeFirstPlay)
                return Routine2.Empty();

            return Routine2.Serial(
                MainBattleBridge.FromIntro ? Routine2.Empty() : BattleWarmup.InitializeSwfBundles_OpeningBattle(),
                Routine2.Lazy(() => BattleScenario.SetUpSituation(_gameMaster)));
        }

        /// <summary>
        /// The first-round check and the card list are taken when Start builds the chain. The
        /// returned steps load skill presentation, audio banks, leader textures and SWF bundles for
        /// this mode, and preload character textures and skill names. Progress advances from 0.1 to
        /// 0.5 along the way.
        /// </summary>
        private IEnumerator WarmupAssets_FirstRound() {
            if (!isFirstRound)
                return Routine2.Empty();

            var cards = DeckRegistry.Instance.GetAllDeckCards();

            return Routine2.Serial(
                SkillPresentation.Initialize(),
                BattleAudioBank.LoadBasicBank(),
                BattleAudioBank.LoadSpecialBanks(_gameMaster.BattleEnv.BGMNames),
                Routine2.Func(() => UpdateProgressView(0.1f)),
                LoadBoss(),
                Routine2.Func(() => UpdateProgressView(0.2f)),
                MainBattleBridge.FromIntro
                    ? Routine2.Empty()
                    : Routine2.Serial(
                        BattleWarmup.InitializeSwfBundles_PreBattleCommon(),
                        BattleWarmup.InitializeSwfBundles_BattleCommon(),
                        IsOpponentStampEnable
                            ? BattleWarmup.InitializeSwfBundles_OpponentStamp()
                            : Routine2.Empty()
                    ),
                Routine2.Func(() => UpdateProgressView(0.3f)),
                ApplicationSettings.IsGameModePvP
                    ? BattleWarmup.InitializeSwfBundles_PvPStart()
                    : Routine2.Empty(),
                Routine2.Func(() => UpdateProgressView(0.35f)),
                ApplicationSettings.IsGameModeHowToBattle
                    ? BattleWarmup.InitializeSwfBundles_HowToBattle()
                    : Routine2.Empty(),
                Routine2.Func(() => UpdateProgressView(0.4f)),
                PreLoadAllCharaTex(cards),
                Routine2.Func(() => UpdateProgressView(0.45f)),
                PreLoadAllSkillNames(cards),
                Routine2.Func(() => UpdateProgressView(0.5f))
            );
        }

        /// <summary>
        /// Preloads character assets for every card id, passing "512" and true as given. It then
        /// polls keepWaiting once per frame until the request finishes.
        /// </summary>
        private IEnumerator PreLoadAllCharaTex(IEnumerable<ICard> cards) {
            if (ApplicationSettings.IsGameModeFirstPlay)
                yield break;

            var request = AssetBundleUtils.PreloadCharas(cards.Select((card) => card.Id).ToList(), "512", true);
            while (request.keepWaiting)
                yield return null;
        }

        /// <summary>
        /// Polls the skill-name load request once per frame. First play returns at once, before any
        /// request is made.
        /// </summary>
        private IEnumerator PreLoadAllSkillNames(IEnumerable<ICard> cards) {
            if (ApplicationSettings.IsGameModeFirstPlay)
                yield break;

            var request = SkillDisplayPresentation.LoadAllSkillNames(cards);
            while (request.keepWaiting)
                yield return null;
        }

        /// <summary>
        /// Moves from the previous wave's board to the current one. The current board stays
        /// inactive during the scroll, and the previous board's pieces are handed back to the
        /// pools. The atlas for this battle is hidden while cells switch and shown again at the
        /// end.
        /// </summary>
        private IEnumerator ScrollStage(GameBoardView prevBoard, int battleId, BattleInitialInfo battleEnv) {
            var currBoard = GameBoardView.Instance;
            
            // The new board is hidden until the scroll's second callback activates it.
            currBoard.gameObject.SetActive(false);

            // Collects the previous board's pieces whose thumbnails exist and are not hidden.
            // These are the ones whose thumbnails and skill icons the first scroll callback
            // re-syncs.
            var victory =
                prevBoard.AllCells
                         .Where((cell) => cell.HasPiece)
                         .Select((cell) => cell.Piece)
                         .Where((piece) => piece.Thumb != null && !piece.Thumb.IsHidden)
                         .ToList();

            // Shows the indicator while the UI slides out, updates the enemy piece atlas for the
            // opponent deck, then removes the indicator. After that the board scroll and the
            // final-wave banner run together. The scroll passes 3, or 5 on the last wave.
            return Routine2.Serial(
                Routine2.Parallel(
                    Routine2.Func(() => ApplicationUtils.ShowIndicator(0f)),
                    UIPresentation.SlideOut(PlayerType.PLAYER_AND_OPPONENT, false)),
                BattleWarmup.UpdateAtlasTask(
                    _gameMaster.PieceAtlasDifference.UpdateEnemyPieceAtlasList(_gameMaster.OpponentsDeck.AllCards)),
                Routine2.Func(() => ApplicationUtils.RemoveIndicator()),
                Routine2.Parallel(
                    StageBuilder.Scroll(prevBoard,
                        currBoard,
                        !_gameMaster.IsLastWave ? 3 : 5,
                        () => {
                            // Re-syncs only the pieces collected before the scroll started.
                            for (var i = 0; i < victory.Count; i++) {
                                victory[i].Thumb.Sync(true);
                                victory[i].AdjustSkillIconPos();
                            }
                        },
                        () => {
                            // Hides the atlas before the new board is activated and the old pieces
                            // go back to the pool. The final step makes it visible again.
                            PieceAtlas.SetVisible(battleId, false);
                            currBoard.gameObject.SetActive(true);
                            prevBoard.AllCells
                                     .Where((cell) => cell.HasPiece)
                                     .Select((cell) => cell.Piece)
                                     .ToList()
                                     .ForEach((piece) => piece.ReturnToPool());
                        }
                    ),
                    ShowBattleWaveDisplay(_gameMaster.IsPlayersTurn)
                ),
                Routine2.Func(() => {
                    // Hands every cell of the previous board back to the pools, together with its
                    // piece and chara, once the scroll and wave display have finished.
                    prevBoard.AllCells.ToList().ForEach((cell) => {
                        BattleObjectPool.PiecePool.Return(cell.Piece);
                        BattleObjectPool.CharaPool.Return(cell.Chara);
                        BattleObjectPool.CellPool.Return(cell);
                    });

                    PieceAtlas.SetVisible(battleId, true);
                }));
        }

        /// <summary>
        /// Plays the final-battle banner with its sound only on the last wave. On other waves it
        /// returns an empty step.
        /// </summary>
        private IEnumerator ShowBattleWaveDisplay(bool isPlayersTurn) {
            return _gameMaster.IsLastWave
                ? new WaveDisplay(
                    WaveDisplayType.FINAL_BATTLE,
                    () => AudioManager.PlayAudioEvent("sfx_me003"))
                    .PlayAndRemove()
                : Routine2.Empty();
        }

        /// <summary>
        /// Runs only on the first round of a non-recovery, non-first-play battle. On recovery this
        /// step does nothing and RecoveryTask builds the atlases instead. Because it is wrapped in
        /// Lazy, these checks happen when the chain reaches it.
        /// </summary>
        private IEnumerator AtlasInitializeTask() {
            if (ApplicationSettings.IsGameModeFirstPlay)
                return Routine2.Empty();
            if (IsRecovering)
                return Routine2.Empty();
            if (!isFirstRound)
                return Routine2.Empty();

            // PvP atlases are created with two empty textures. Other modes pass a third.
            var pvp = ApplicationSettings.IsGameModePvP;
            if (pvp)
                PieceAtlas.InitializeAtlases(
                    PieceAtlasGenerator.CreateEmptyTexture(),
                    PieceAtlasGenerator.CreateEmptyTexture(),
                    _gameMaster.PieceAtlasDifference);
            else
                PieceAtlas.InitializeAtlases(
                    PieceAtlasGenerator.CreateEmptyTexture(),
                    PieceAtlasGenerator.CreateEmptyTexture(),
                    PieceAtlasGenerator.CreateEmptyTexture(),
                    _gameMaster.PieceAtlasDifference);

            // The player's atlas map is built from the deck at index 1, and the opponent's from
            // the enemy deck for the current battle id.
            return Routine2.Serial(
                BattleWarmup.AtlasTask(
                    _gameMaster.PieceAtlasDifference.InitializeAtlasMap(
                        PlayerType.PLAYER,
                        DeckRegistry.Instance.PlayersDecks[1].AllCards,
                        false,
                        pvp)),
                BattleWarmup.AtlasTask(
                    _gameMaster.PieceAtlasDifference.InitializeAtlasMap(
                        PlayerType.OPPONENT,
                        DeckRegistry.Instance.EnemysDecks[_gameMaster.Battle.BattleID].AllCards,
                        false,
                        pvp)),
                // Note: playerのprepareでbgTexが描画されてしまっているので、描画対象から外すべき
                ApplicationSettings.IsGameModePvP
                    ? Routine2.Func(() => PieceAtlas.SetVisible(_gameMaster.Battle.BattleID, false))
                    : Routine2.Empty());
        }

        /// <summary>
        /// Loads summon assets for the player and enemy decks at the current battle id. First play
        /// and how-to-battle skip it.
        /// </summary>
        private IEnumerator SummonsTask() {
            if (ApplicationSettings.IsGameModeFirstPlay ||
                ApplicationSettings.IsGameModeHowToBattle)
                return Routine2.Empty();

                var battleId = _gameMaster.Battle.BattleID;
                return SummonsRegistory.LoadAssets(
                    DeckRegistry.Instance.PlayersDecks[battleId],
                    DeckRegistry.Instance.EnemysDecks[battleId]);
        }

        /// <summary>
        /// Chosen at Start: first play skips the general warm-up, and other modes call
        /// WarmUp(true).
        /// </summary>
        private IEnumerator WarmupAssets() {
            return ApplicationSettings.IsGameModeFirstPlay
                ? Routine2.Empty()
                : BattleWarmup.WarmUp(true);
        }

        /// <summary>
        /// Decided at Start. Board warm-up runs in first play, or when the warm-up pool for this
        /// battle is empty. Recovery skips it entirely.
        /// </summary>
        private IEnumerator WarmupAssets_FirstPlayersTurn() {
            if (IsRecovering)
                return Routine2.Empty();

            var reqBoardWarmup = ApplicationSettings.IsGameModeFirstPlay ||
                                 BattleWarmup.GetPool(_gameMaster.Battle.BattleID).Count == 0;
            return reqBoardWarmup
                ? Routine2.Lazy(() => BattleWarmup.WarmupPlayersTurn(_gameMaster, true))
                : Routine2.Empty();
        }

        /// <summary>
        /// Rebuilds the board view from the snapshot, but only when the piece atlas is not prepared
        /// yet. The earlier atlas step does nothing on recovery, so in that case this step builds
        /// the atlases.
        /// </summary>
        private IEnumerator RecoveryTask() {
            if (ApplicationSettings.IsGameModeFirstPlay)
                return Routine2.Empty();

            if (PieceAtlas.IsPrepared)
                return Routine2.Empty();

            // Damage zones are the unique ids of trap skills that are still alive. For example,
            // three traps with one dead give two ids.
            var damegeZones = _gameMaster.TStateMachine.AllSkills
                                         .Where((skill) => skill.IsTrap && !skill.IsDead)
                                         .Select((skill) => skill.UqId)
                                         .ToList();

            // The atlases are built from the snapshot's game master atlas difference, not the live
            // one.
            PieceAtlas.InitializeAtlases(
                PieceAtlasGenerator.CreateEmptyTexture(),
                PieceAtlasGenerator.CreateEmptyTexture(),
                PieceAtlasGenerator.CreateEmptyTexture(),
                _snapshoot.GameMaster.PieceAtlasDifference);

            // After the view is restored, both HP gauges blink according to each deck's HP
            // percentage, in parallel.
            return Routine2.Serial(
                BattleRecovery.RecoveryView(_snapshoot,
                    _gameMaster.Board.AllCells.ToList(),
                    damegeZones,
                    _gameMaster.PlayersDeck.BackStage.Entries,
                    _gameMaster.OpponentsDeck.BackStage.Entries,
                    _gameMaster.PlayersRegion,
                    _gameMaster.OpponentsRegion,
                    _gameMaster.PlayersDeck,
                    _gameMaster.OpponentsDeck
                ),
                Routine2.Lazy(() => Routine2.Parallel(
                    PlayerAction.BlinkByHPPer(_gameMaster.PlayersDeck.Per),
                    BossAction.BlinkByHPPer(_gameMaster.OpponentsDeck.Per))));
        }

        /// <summary>
        /// PvP only and not on recovery. Decided at Start, with the warm-up itself deferred by
        /// Lazy.
        /// </summary>
        private IEnumerator PvPAppointTask() {
            if (!ApplicationSettings.IsGameModePvP)
                return Routine2.Empty();
            if (IsRecovering)
                return Routine2.Empty();

            return Routine2.Lazy(() => BattleWarmup.WarmupPlayersTurn_ForPvPGuest(_gameMaster));
        }

        /// <summary>
        /// Picks the reveal step by mode. Since Start calls this while building the chain, a game
        /// mode with no case here throws from Start before any setup step runs.
        /// </summary>
        private IEnumerator SetupEndTask() {
            if (ApplicationSettings.IsGameModeFirstPlay)
                return Routine2.Serial(
                    Routine2.Func(ApplicationUtils.RemoveIndicator),
                    ShowOpeningBattleStartView());

            if (ApplicationSettings.IsGameModeQuest || ApplicationSettings.IsGameModeHowToBattle)
                return Routine2.Lazy(HideBattleStartView);

            if (ApplicationSettings.IsGameModePvP)
                return IsRecovering
                    ? Routine2.Func(ShowWorld)
                    : ShowPvPStartView();

            throw new Exception("unknown game mode.");
        }

        #endregion

        /// <summary>
        /// Does nothing while no loading view is bound, as in first play or when BattleStartView
        /// has no instance.
        /// </summary>
        private void UpdateProgressView(float progress) {
            if (progressView == null)
                return;
            progressView.Progress = progress;
        }

        /// <summary>
        /// Before handing over, this fills the loading bar to 1 and waits for the view to finish
        /// its completion animation. For example, at 0.95 it registers onCompleteEnd, sets 1 and
        /// loops until the callback fires. If there is no view or progress is already 1, it moves
        /// on at once.
        /// </summary>
        private IEnumerator MakeSureCompleteProgress() {
            if (ApplicationSettings.IsGameModeFirstPlay)
                yield break;

            // NOTE : チュートリアル中の2ゲーム目はLoading画面表示されていないため、不要です
            if (_gameMaster.Battle.BattleID > 1 && _gameMaster.Battle.TryCount == 1)
                yield break;

            // Waits one frame before reading the view's progress.
            yield return null;

            var waiting = true;
            if (progressView != null && progressView.Progress < 1f) {
                progressView.onCompleteEnd = (iprogressView) => { waiting = false; };
            } else {
                waiting = false;
            }

            // Setting 1 is what triggers the completion that clears waiting when a handler was
            // registered above.
            UpdateProgressView(1f);

            while (waiting)
                yield return null;
        }

        /// <summary>
        /// PvP binds the loading bar from the PvP loading view and keeps the container so
        /// HidePvPLoading and TearDown can reach it.
        /// </summary>
        private void PvPProgress() {
            progressViewContainer = PvPLoadingView.Instance;
            progressView = progressViewContainer.Loading;
        }

        private void Progress() {
            if (BattleStartView.Instance == null)
                return; // NOTE : チュートリアル中の2ゲーム目はLoading画面表示されていないため、不要です
            progressView = BattleStartView.Instance.Loading;
        }

        /// <summary>
        /// Stops the rest of the setup chain so no later step runs after the disconnect, then
        /// defers to the base handling.
        /// </summary>
        internal override void Disconnect(string message = null) {
            Debug.Log("[PvP] BattleSetupState.Disconnect");

            if (nextStateTask != null)
                nextStateTask.Stop();
            base.Disconnect(message);
        }

        /// <summary>
        /// PvP only. Makes the stamp open button follow the user's stamp setting once the UI
        /// exists.
        /// </summary>
        private IEnumerator ShowStampHitArea() {
            return !ApplicationSettings.IsGameModePvP
                ? Routine2.Empty()
                : Routine2.Func(() => { ChatPresentation.Instance.SetStampOpenButtonVisible = MainBattleBridge.GetSettingStamp(); });
        }

        /// <summary>
        /// The UI slide-in is skipped on battle 1 and on recovery.
        /// </summary>
        private IEnumerator ShowPlayersUI() {
            return (_gameMaster.Battle.BattleID == 1 || IsRecovering)
                ? Routine2.Empty()
                : UIPresentation.SlideIn(PlayerType.PLAYER_AND_OPPONENT);
        }

        /// <summary>
        /// ShowWorld runs when the Lazy step builds this enumerator, so the world and UIs are shown
        /// before the start view's hide animation plays.
        /// </summary>
        private IEnumerator HideBattleStartView() {
            ShowWorld();
            return BattleStartView.Instance != null
                ? BattleStartView.Instance.Hide()
                : Routine2.Empty();
        }

        /// <summary>
        /// Loads the player's and opponent's leader textures one after the other, polling each
        /// request every frame. First play takes the player's card at deck index 4 instead of the
        /// deck leader. Quest and how-to-battle load nothing.
        /// </summary>
        private IEnumerator LoadBoss() {
            if (!ApplicationSettings.IsGameModeQuest && !ApplicationSettings.IsGameModeHowToBattle) {
                playersLeaderId = ApplicationSettings.IsGameModeFirstPlay
                    ? _gameMaster.PlayersDeck[4].Id
                    : _gameMaster.PlayersDeck.Leader.Id;
                var playerLeaderAo = AssetBundleUtils.LoadChara(playersLeaderId, "Boss");
                while (playerLeaderAo.keepWaiting)
                    yield return null;
                playerLeaderTex = playerLeaderAo.GetAsset<Texture2D>();

                opponentLeaderId = _gameMaster.OpponentsDeck.Leader.Id;
                var opponentLeaderAo = AssetBundleUtils.LoadChara(opponentLeaderId, "Boss");
                while (opponentLeaderAo.keepWaiting)
                    yield return null;
                opponentLeaderTex = opponentLeaderAo.GetAsset<Texture2D>();
            }
        }

        /// <summary>
        /// Outside first play, collects the voice names of every card in both decks that has a rich
        /// voice or is a leader, and loads them in one call.
        /// </summary>
        private IEnumerator LoadVoice() {
            if (ApplicationSettings.IsGameModeFirstPlay)
                return BattleAudioBank.LoadVoiceForOpeningBattle();

            var cards = _gameMaster.PlayersDeck.AllCards.Concat(_gameMaster.OpponentsDeck.AllCards);
            var voicesName = cards.Where((card) => card.HasRichVoice || card.IsLeader)
                                  .Select((card) => card.CharacterVoice)
                                  .ToArray();
            return BattleAudioBank.LoadVoice(voicesName);
        }

        /// <summary>
        /// Hides the PvP loading container when one is bound. Otherwise it returns an empty step.
        /// </summary>
        private IEnumerator HidePvPLoading() {
            return progressViewContainer != null
                ? Routine2.Lazy(() => progressViewContainer.Hide())
                : Routine2.Empty();
        }

        /// <summary>
        /// Hides the PvP loading view, then builds the versus view only for battle 1 (or lower)
        /// when not recovering. It shows the view with ShowWorld as its callback and then destroys
        /// it. The values are read when the Lazy step runs, not at Start.
        /// </summary>
        private IEnumerator ShowPvPStartView() {
            return Routine2.Serial(
                HidePvPLoading(),
                Routine2.Lazy(() => {
                                  IPvPStartView pvpView = null;

                                  if (_gameMaster.Battle.BattleID <= 1 && !IsRecovering) {
                                      pvpView = PvPStartFactory.CreatePvPStartView();
                                  }

                                  var pvpInstance = PvP.Instance;
                                  var playerCharaSettings = _gameMaster.PlayersDeck.Leader;
                                  var opponentCharaSettings = _gameMaster.OpponentsDeck.Leader;
                                  var playerName = pvpInstance.PlayerName;
                                  var opponentName = pvpInstance.OpponentName;
                                  // Class match ids are passed only for class matches. Other PvP
                                  // types pass null.
                                  var playerClassMatchId = pvpInstance.PvPType == PvPType.CLASS_MATCH
                                      ? pvpInstance.PlayerClassMatchID
                                      : null;
                                  var opponentClassMatchId = pvpInstance.PvPType == PvPType.CLASS_MATCH
                                      ? pvpInstance.OpponentClassMatchID
                                      : null;
                                  // Host and guest stats are mapped to each side by role. As host,
                                  // the player gets the host win count and ranking and the
                                  // opponent gets the guest ones, and the reverse applies as
                                  // guest.
                                  var playerContinuousWinCount = pvpInstance.IsHost
                                      ? pvpInstance.HostContinuousWinCount
                                      : pvpInstance.GuestContinuousWinCount;
                                  var playerRanking = pvpInstance.IsHost ? pvpInstance.HostRanking : pvpInstance.GuestRanking;
                                  var opponentContinuousWinCount = pvpInstance.IsHost
                                      ? pvpInstance.GuestContinuousWinCount
                                      : pvpInstance.HostContinuousWinCount;
                                  var opponentRanking = pvpInstance.IsHost
                                      ? pvpInstance.GuestRanking
                                      : pvpInstance.HostRanking;
                                  var pvpType = pvpInstance.PvPType;
                                  var playerClassRankId = pvpInstance.PlayerClassRankId;
                                  var opponentClassRankId = pvpInstance.OpponentClassRankId;
                                  var playerIsOfficial = UserManager.Instance.User.IsOfficial;
                                  var opponentIsOfficial = MainBattleBridge.PvPOpponent.IsOfficial;
                                  var ownerBWTeam = pvpInstance.BWOwnerTeam;
                                  var opponentBWTeam = pvpInstance.BWOpponentTeam;

                                  // When no view was created, the step is empty and nothing in
                                  // this method calls ShowWorld.
                                  return pvpView != null
                                      ? Routine2.Serial(
                                          pvpView.Build(playerCharaSettings.Tribe,
                                              opponentCharaSettings.Tribe,
                                              playerName,
                                              opponentName,
                                              playerIsOfficial,
                                              opponentIsOfficial,
                                              playerLeaderTex,
                                              opponentLeaderTex,
                                              playersLeaderId,
                                              opponentLeaderId,
                                              pvpType,
                                              playerClassMatchId,
                                              opponentClassMatchId,
                                              playerContinuousWinCount,
                                              playerRanking,
                                              opponentContinuousWinCount,
                                              opponentRanking,
                                              playerClassRankId,
                                              opponentClassRankId,
                                              ownerBWTeam,
                                              opponentBWTeam
                                          ),
                                          Routine2.Lazy(() => pvpView.Show(ShowWorld)),
                                          Routine2.Func(() => {
                                                        pvpView.Destroy();
                                                    })
                                      )
                                      : Routine2.Empty();
                              })
            );
        }

        /// <summary>
        /// Reuses the versus view for the first-play opening. Names come from the cards' Name_JP,
        /// the opponent is never marked official, and all PvP-only arguments get unknown, null or
        /// zero values.
        /// </summary>
        private IEnumerator ShowOpeningBattleStartView() {
            return Routine2.Serial(
                Routine2.Lazy(() => {
                                  IPvPStartView pvpView = null;
                                  if (_gameMaster.Battle.BattleID <= 1 && !IsRecovering) {
                                      pvpView = PvPStartFactory.CreatePvPStartView();
                                  }

                                  // This branch runs only in first play, where the player side
                                  // uses the card at deck index 4, as in LoadBoss, so the texture
                                  // and id match.
                                  var playerCharaSettings = ApplicationSettings.IsGameModeFirstPlay
                                      ? _gameMaster.PlayersDeck[4]
                                      : _gameMaster.PlayersDeck.Leader;
                                  var opponentCharaSettings = _gameMaster.OpponentsDeck.Leader;
                                  var playerName = playerCharaSettings.Name_JP;
                                  var opponentName = opponentCharaSettings.Name_JP;
                                  var playerIsOfficial = UserManager.Instance.User.IsOfficial;
                                  var opponentIsOfficial = false;

                                  return pvpView != null
                                      ? Routine2.Serial(
                                          pvpView.Build(playerCharaSettings.Tribe,
                                              opponentCharaSettings.Tribe,
                                              playerName,
                                              opponentName,
                                              playerIsOfficial,
                                              opponentIsOfficial,
                                              playerLeaderTex,
                                              opponentLeaderTex,
                                              playersLeaderId,
                                              opponentLeaderId,
                                              PvPType.UNKNOWN,
                                              null,
                                              null,
                                              0,
                                              0,
                                              0,
                                              0,
                                              null,
                                              null,
                                              BWMatchTeam.UNKNOWN,
                                              BWMatchTeam.UNKNOWN
                                          ),
                                          Routine2.Lazy(() => Routine2.Parallel(
                                              pvpView.Show(() => {
                                                               ShowWorld();
                                                               // 布石配置済みのピースを起動
                                                               _gameMaster.Board.FilledCells.Where((cell) => cell.HasCard)
                                                                                .Select((cell) => GameBoardView.Instance[cell.Col, cell.Row].Piece)
                                                                                .ToList()
                                                                                .ForEach((piece) => { piece.RecoverySkillIcon(); });
                                                           })
                                              )),
                                          Routine2.Func(() => {
                                                        pvpView.Destroy();
                                                    })
                                      )
                                      : Routine2.Empty();
                              })
            );
        }

        /// <summary>
        /// Reveals the battle by making this battle's atlas visible and showing the world scene and
        /// both UIs, which were created hidden. In PvP it also removes the loading bar from the
        /// display list.
        /// </summary>
        private void ShowWorld() {
            PieceAtlas.SetVisible(_gameMaster.Battle.BattleID, true);
            if (ApplicationSettings.IsGameModePvP) {
                UniSWFUtils.RemoveFromDisplayList(progressView as DisplayObject);
            }
            WorldScene.Show();
            ((DisplayObject) PlayerUI.Instance).visible = true;
            ((DisplayObject) EnemyUI.Instance).visible = true;
        }

        /// <summary>
        /// Outside first play and PvP, heals the player's deck between waves and animates the HP
        /// bar with the returned percentage. On recovery it heals only when the snapshot started up
        /// on a multiple-battle stage.
        /// </summary>
        private IEnumerator RecoverHP() {
            if (ApplicationSettings.IsGameModeFirstPlay)
                return Routine2.Empty();

            if (ApplicationSettings.IsGameModePvP)
                return Routine2.Empty();

            if (IsRecovering && !_snapshoot.IsStartupOnMultipleBattleStage)
                return Routine2.Empty();

            // The heal is deferred by Lazy so it happens after the UI slide-in, not when Start
            // builds the chain.
            return Routine2.Lazy(() => {
                                     var hpPer = _gameMaster.PlayersDeck.RecoverHP();
                                     return PlayerUI.Instance.Hpbar.RecoverHP(_gameMaster.TurnCount, hpPer);
                                 }
                );
        }

        /// <summary>
        /// Final step: unloads unused assets, stops the progress-binding coroutine, picks the first
        /// state, and changes to it after recording the battle start time.
        /// </summary>
        private IEnumerator NextState() {
            Resources.UnloadUnusedAssets();
            BattleWarmup.UnloadUnusedAssets();
            UnityUtils.StopCoroutine(setupProgressTask);

            // Outside PvP without recovery, initiative decides the side. With recovery, the
            // snapshot's start point wins in the order opponent turn, end, players turn, and only
            // then does initiative decide. In PvP, turn parity combined with initiative decides.
            // For example, turn 3 with initiative gives PLAYERS_TURN, and turn 2 with initiative
            // gives OPPONENT_TURN.
            var state = !ApplicationSettings.IsGameModePvP
                ? !IsRecovering
                    ? !_gameMaster.HasPlayerInitiative
                        ? State.OPPONENT_TURN
                        : State.PLAYERS_TURN
                    : !_snapshoot.IsRecoveryStartAt(State.OPPONENT_TURN)
                        ? !_snapshoot.IsRecoveryStartAt(State.END)
                            ? !_snapshoot.IsRecoveryStartAt(State.PLAYERS_TURN)
                                ? !_gameMaster.HasPlayerInitiative
                                    ? State.OPPONENT_TURN
                                    : State.PLAYERS_TURN
                                : State.PLAYERS_TURN
                            : State.END
                        : State.OPPONENT_TURN
                : (_gameMaster.TurnCount % 2 == 1)
                    ? (_gameMaster.HasPlayerInitiative)
                        ? State.PLAYERS_TURN
                        : State.OPPONENT_TURN
                    : (_gameMaster.HasPlayerInitiative)
                        ? State.OPPONENT_TURN
                        : State.PLAYERS_TURN;

            // This relies on the State enum order: any state before END switches the snapshot to
            // recording, while END leaves its mode unchanged.
            if (state < State.END)
                _snapshoot.Mode = SnapShootMode.RECORD;

            return Routine2.Func(() => {
                _gameMaster.SetBattleStartTime();
                ChangeState(state);
            });
        }

        /// <summary>
        /// Calls the factory once and initializes that bar with the deck's current, total and
        /// original total HP and the given side.
        /// </summary>
        private HpBar SetupHPBar(MutableDeckModel deck, Func<HpBar> factory, PlayerType type) {
            var hpbar = factory();
            hpbar.Initialize(deck.CurrentHP, deck.TotalHP, deck.OriginalTotalHP, type);
            return hpbar;
        }

        /// <summary>
        /// True outside first play when the mode is PvP or the battle has opponent lines. It
        /// decides at Start whether the opponent stamp SWF bundles are loaded.
        /// </summary>
        private bool IsOpponentStampEnable {
            get { return !ApplicationSettings.IsGameModeFirstPlay && (ApplicationSettings.IsGameModePvP || _gameMaster.BattleEnv.HasOpponentSerif); }
        }
    }
}
