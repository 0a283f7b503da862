/*
 * Runs the end of a battle: Start records the result, sends battle records, then builds one
 * closing sequence for the game mode and starts it as a coroutine. The PvP, quest/how-to and
 * first-play sequences are serial and parallel Routine2 chains. They show a result banner and a
 * clear view, call the server through MainBattleBridge, wait for a tap and then leave for the main
 * scene or re-enter the battle. Server callbacks fill the reward registry and the campaign task
 * fields, and later steps read these through Routine2.Lazy. IsWaiting and IsRetry are shared by
 * the tap wait, the mouse handler and the back key handler. BackToMain and BackToBattle clear the
 * per-battle fields before the scene or state changes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Battles.Event;
using BraleZo.ReversiD.Bridge;
using BraleZo.ReversiD.Campaign;
using BraleZo.ReversiD.Chat;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Meta;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Presentations;
using BraleZo.ReversiD.PvPs;
using BraleZo.ReversiD.Presentations.Pieces;
using BraleZo.ReversiD.Services;
using BraleZo.ReversiD.Stages;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Tutorial.Presentations;
using BraleZo.ReversiD.Views;
using UnityEngine;
using UnityEngine.SceneManagement;
using pumpkin.display;
using pumpkin.events;
using MouseEvent = pumpkin.events.MouseEvent;

namespace BraleZo.ReversiD.Models
{
    /// <summary>
    /// Battle state entered when a battle finishes; all its work is started from Start and runs as
    /// coroutines after Start returns.
    /// </summary>
    public class BattleEndState : BattleState, IBattleState
    {
        /// <summary>
        /// Set true only by the retry button in the mouse handler; read after the tap wait ends to
        /// choose RetryProcess over the registration and leave path.
        /// </summary>
        private bool IsRetry;
        /// <summary>
        /// Loop flag for WaitTapClearView; the mouse handler or the back key clears it to end the
        /// wait.
        /// </summary>
        private bool IsWaiting;
        /// <summary>
        /// Win or lose banner shown before the clear view; RemoveResultView destroys and nulls it,
        /// so calling that again is harmless.
        /// </summary>
        private BattleResultView resultView;
        /// <summary>
        /// The sequence started by Start; server failure callbacks stop it before going to the main
        /// scene so no later step runs.
        /// </summary>
        private Routine2 EndingTask;
        /// <summary>
        /// Filled by the PvP registration success callback and consumed after the tap on the clear
        /// view.
        /// </summary>
        private IEnumerator PvPCampaingTask;
        /// <summary>
        /// Filled by the quest registration success callback; QuestEndProcess falls back to an
        /// empty routine while it is null.
        /// </summary>
        private IEnumerator CampaingTask;
        /// <summary>
        /// Real time when the first-play end voice started; WaitToSpeak measures elapsed time from
        /// it.
        /// </summary>
        private float playStartTime;
        /// <summary>
        /// Tap-to-continue result screen; it is cast to EventDispatcher for tap listeners and to
        /// IColleague for the PvP end mediator.
        /// </summary>
        private IDisplay clearView;

        /// <summary>
        /// Static hook given the global location of the first-time reward label once a
        /// BattleClearView is shown; BackToMainCoroutine resets it to null, so a value set for one
        /// battle does not carry into the next.
        /// </summary>
        public static Func<Vector2, IEnumerator> ExtraEndingTask { get; set; }

        public BattleEndState(BattleMain main, BattleSnapShoot recoveryInfo = null) : base(main, recoveryInfo)
        {
        }

        /// <summary>
        /// Disconnection is ignored once the battle has ended.
        /// </summary>
        protected override void Disconnect(string message = null)
        {
        }

        public override void Start()
        {
            // An invalid battle skips all result handling: it only shows the error message, and
            // closing the dialog leads to BackToMain.
            if (_gameMaster.Battle.IsInvalidBattle)
            {
                if (ApplicationSettings.IsGameModeQuest)
                {
                    // In quest mode the END snapshot is recorded with NOUSE_HISTORY before the
                    // dialog appears.
                    _snapshoot.RecordSnapshoot(State.END, _gameMaster, RecoveryState.NOUSE_HISTORY, true, true);
                }
                MainBattleBridge.HideLoading();
                MainBattleBridge.CreateCommonDialog(
                    _gameMaster.Battle.Error.Message,
                    (a, b) =>
                    {
                        BackToMain();
                    },
                    "閉じる");
                return;
            }

            // Corners are counted into the KPI here, before CallProgress later wraps the KPI in a
            // BattleKPIDTO.
            var battleKPI = _gameMaster.BattleKPI;
            if (battleKPI != null)
            {
                battleKPI.CountAquiredCorners(_gameMaster.Board, _gameMaster.PlayersRegion);
            }

            // The result is computed only when none is set yet, so a result set earlier is kept.
            if (_gameMaster.Battle.Result == BattleResult.NONE)
            {
                _gameMaster.UpdateBattleResult();
            }

            // NONE and NOGAME results record no END snapshot, and the snapshot is not rewritten
            // when this state is entered during recovery.
            if (_gameMaster.Battle.Result != BattleResult.NONE &&
                _gameMaster.Battle.Result != BattleResult.NOGAME &&
                !IsRecovering)
            {
                _snapshoot.RecordSnapshoot(State.END, _gameMaster, RecoveryState.NORMAL_RECOVERING, true, true);
            }

            if (_gameMaster.BattleRecords != null)
            {
                _gameMaster.BattleRecords.SetGameResult(_gameMaster);
                MainBattleBridge.SendBattleRecords(_gameMaster.BattleRecords);
            }

            PieceInteractionProxy.Instance.EndGameState();
            CharaDetailPresentation.Hide();

            // The HP drain plays only for a battle that finished live, not for a recovered one.
            if (!IsRecovering)
            {
                ExtraHPAnimation();
            }

            // PvP is tested first, then quest or how-to (both use QuestEndTask), then first play;
            // any other mode goes straight to BackToMain. The branch inside each task is chosen
            // here, from the result as it stands now.
            EndingTask = ApplicationSettings.IsGameModePvP
                ? PvPEndTask()
                : ApplicationSettings.IsGameModeQuest || ApplicationSettings.IsGameModeHowToBattle
                    ? QuestEndTask()
                    : ApplicationSettings.IsGameModeFirstPlay
                        ? FirstPlayEndTask()
                        : Routine2.Func(BackToMain);

            // Start returns at once; the whole ending runs as this coroutine.
            UnityUtils.StartCoroutine(EndingTask);
        }

        /// <summary>
        /// When one colour fills the whole board, the side left with no squares has its HP bar
        /// animated to zero. Example: player is BLACK and the board is all BLACK, so the enemy bar
        /// drains; if the board is all WHITE, the player bar drains.
        /// </summary>
        private void ExtraHPAnimation()
        {
            if (_gameMaster == null) return;
            if (_gameMaster.Board == null) return;

            IBattleUI targetUI = null;
            if (_gameMaster.Board.CompleteOccupation(Region.BLACK))
            {
                targetUI = _gameMaster.PlayersRegion == Region.BLACK ? EnemyUI.Instance : PlayerUI.Instance;
            }
            else if (_gameMaster.Board.CompleteOccupation(Region.WHITE))
            {
                targetUI = _gameMaster.PlayersRegion == Region.WHITE ? EnemyUI.Instance : PlayerUI.Instance;
            }
            if (targetUI != null)
            {
                UnityUtils.StartCoroutine(targetUI.Hpbar.TransitionToZero());
            }
        }

        /// <summary>
        /// Quest and how-to ending; a give-up skips every view and only registers before leaving.
        /// </summary>
        private Routine2 QuestEndTask()
        {
            if (_gameMaster.Battle.Result == BattleResult.GIVEUP)
            {
                return Routine2.Serial(
                    CallAPI(),
                    Routine2.Func(NPCChatProxy.Instance.Dispose),
                    Routine2.Func(BackToMain)
                );
            }
            else
            {
                // Other results: clear the battle UI, then the banner, boss voice and NPC chat
                // together, then the boss lines. A WIN registers, advances to the next battle and
                // re-enters START_UP. A LOSE or CLEAR shows the clear view and waits for a tap.
                // Any other result ends after the boss lines. These ternaries are evaluated when
                // the chain is built in Start.
                return Routine2.Serial(
                    CleanBattleUI(),
                    Routine2.Parallel(
                        AddResultView(),
                        BossAnimation(),
                        _gameMaster.Battle.IsLose || _gameMaster.Battle.IsClear
                            ? ChatPresentation.Instance.ShowNPCChat(_gameMaster)
                            : Routine2.Empty()
                    ),
                    BossSerif(),
                    Routine2.Func(NPCChatProxy.Instance.Dispose),
                    _gameMaster.Battle.IsWin
                        ? Routine2.Serial(
                            Routine2.Func(() => { RemoveResultView(); ApplicationUtils.ShowIndicator(0f); }),
                            CallAPI(),
                            Routine2.Func(() =>
                            {
                                // The battle is advanced before BackToBattle changes the state to
                                // START_UP.
                                _gameMaster.Battle.NextBattle();
                                BackToBattle();
                            })
                        )
                        : _gameMaster.Battle.IsLose || _gameMaster.Battle.IsClear
                            ? Routine2.Serial(
                                IsRecovering ? BattleAudioBank.LoadBasicBank() : Routine2.Empty(),
                                PrepareClearView(),
                                _gameMaster.Battle.IsClear ? CallAPI() : (_gameMaster.Battle.IsLose ? CallProgress() : Routine2.Empty()),
                                BattleWarmup.InitializeSwfBundles_BattleEnd(_gameMaster.Battle.IsLose, _gameMaster.Battle.IsRetryEnable),
                                _gameMaster.Battle.IsClear ? PreloadRewardCharas() : Routine2.Empty(),
                                ShowClearView(),
                                WaitTapClearView(),
                                Routine2.Lazy(() =>
                                {
                                    // Evaluated after the tap, when IsRetry is known. Clear
                                    // already registered through CallAPI, so only a loss
                                    // registers here.
                                    return (IsRetry) ?
                                    RetryProcess() :
                                    (Routine2.Serial(
                                    _gameMaster.Battle.IsLose ? CallRegist() : Routine2.Empty(),
                                    QuestEndProcess()));
                                })
                            )
                            : Routine2.Empty()
                );
            }
        }

        /// <summary>
        /// First-play ending: banner and boss, boss lines, then a white overlay fades in over 0.7 s
        /// with a matching 0.7 s wait before the log API call and teardown.
        /// </summary>
        private Routine2 FirstPlayEndTask()
        {
            return Routine2.Serial(
                   CleanBattleUI(),
                   Routine2.Parallel(
                       AddResultView(),
                       BossAnimation()
                   ),
                   BossSerif(),
                   Routine2.Func(() => MainBattleBridge.FadeInWhiteOverlay(0.7f, null, false)),
                   Routine2.Wait(0.7f),
                   MainBattleBridge.CallFirstPlayLogAPI(FirstPlayLogId.INTRO_BATTLE_END, false),
                   Routine2.Func(() =>
                   {
                       // Battle objects, atlases, the world and both UIs are destroyed while the
                       // screen is covered by the white overlay.
                       NPCChatProxy.Instance.Dispose();
                       PieceAtlas.DestroyPlayerAtlas();
                       PieceAtlas.DestroyOpponentAtlas();
                       BattleObjectPool.Destroy();
                       BattleWarmup.ClearPool();
                       WorldScene.DestroyWorld();
                       UniSWFUtils.RemoveFromDisplayList(PlayerUI.Instance as DisplayObject);
                       UniSWFUtils.RemoveFromDisplayList(EnemyUI.Instance as DisplayObject);
                       AudioUtils.StopSE();
                   }),

                   Routine2.Parallel(
                       Routine2.Func(() => MainBattleBridge.FadeOutWhiteOverlay(0.7f, null)),
                       Routine2.Lazy(FirstPlayUIPresentation.OpeningBattleEnd)
                   ),
                   Routine2.Func(BackToMain)
               );
        }

        /// <summary>
        /// PvP ending, with one chain for a recovered session and another for a battle that
        /// finished live.
        /// </summary>
        private Routine2 PvPEndTask()
        {
            // The recovery chain makes no result banner and no server calls. It reloads audio and
            // SWF bundles, shows the clear view and resets the transition. It then deletes the PvP
            // snapshot and takes the campaign task from this state or, if null, from
            // BattleTransition.
            if (IsRecovering)
            {
                return Routine2.Serial(
                    BattleAudioBank.LoadBasicBank(),
                    BattleWarmup.InitializeSwfBundles_PvPEnd(),
                    ShowClearView(),
                    Routine2.Func(() => {
                        BattleTransition.Instance.ResetStatus();
                        BattleSnapShoot.DeletePvPSnapShoot();
                        // A NOGAME result saves its number here and also skips ApplyHelperAsFriend
                        // below.
                        if (_gameMaster.Battle.Result == BattleResult.NOGAME)
                        {
                            _gameMaster.Battle.SaveLastNoGameNo();
                        }
                    }),
                    WaitTapClearView(),
                    Routine2.Lazy(() => { return PvPCampaingTask ?? BattleTransition.Instance.PvPCampaingTask; }),
                    (_gameMaster.Battle.Result != BattleResult.NOGAME) ? ApplyHelperAsFriend() : Routine2.Empty(),
                    MainBattleBridge.PvPTutorialEnd(),
                    CleanBattleParticles(),
                    Routine2.Func(() =>
                    {
                        // Snapshots are switched back to RECORD before leaving for the main scene.
                        _snapshoot.Mode = SnapShootMode.RECORD;
                        ChatPresentation.Instance.SaveChatHistory();
                        ChatPresentation.Instance.Destroy();
                        ApplicationSettings.GameMode = GameMode.PVP;
                        BackToMain();
                    })
                    );
            }

            // The live chain runs the banner, the boss animation, the NPC chat and its 3-second
            // grace period together. It then calls progress and registration before the clear
            // view, so rewards are known when the view is built.
            return Routine2.Serial(
                CleanBattleUI(),
                Routine2.Parallel(
                    AddResultView(),
                    BossAnimation(),
                    GracePeriodForChatPresentation(),
                    ChatPresentation.Instance.ShowNPCChat(_gameMaster)
                ),
                CallAPI(),
                PrepareClearView(),
                BattleWarmup.InitializeSwfBundles_PvPEnd(),
                ShowClearView(),
                WaitTapClearView(),
                Routine2.Lazy(() => { return PvPCampaingTask; }),
                ApplyHelperAsFriend(),
                MainBattleBridge.PvPTutorialEnd(),
                CleanBattleParticles(),
                Routine2.Func(() =>
                {
                    NPCChatProxy.Instance.Dispose();
                    PvP.Instance.Destroy();
                    ApplicationSettings.GameMode = GameMode.PVP;
                    ChatPresentation.Instance.SaveChatHistory();
                    ChatPresentation.Instance.Destroy();
                    BackToMain();
                })
            );
        }

        /// <summary>
        /// Loads the character assets of the reward cards before the quest clear view shows them;
        /// with no registry it logs an error and finishes at once.
        /// </summary>
        private IEnumerator PreloadRewardCharas()
        {
            if (_gameMaster.RewardRegistry == null)
            {
                Debug.LogError("RewardRegistryがnull");
                yield break;
            }
            // Distinct makes a card rewarded twice load only once.
            var charaIds = _gameMaster.RewardRegistry.RewardCards.Select(card => card.Id).Distinct().ToList();
            // The asset size variant depends on whether the device is a tablet.
            yield return AssetBundleUtils.PreloadCharas(charaIds, UnityUtils.IsTablet ? "Main" : "512");
        }

        /// <summary>
        /// Runs beside the NPC chat: after 3 seconds it closes the chat UI and destroys the touch
        /// mediator.
        /// </summary>
        private IEnumerator GracePeriodForChatPresentation()
        {
            return Routine2.Serial(
                Routine2.Wait(3),
                Routine2.Lazy(ChatPresentation.Instance.CloseUI),
                Routine2.Func(TouchEventMediator.Instance.Destroy));
        }

        /// <summary>
        /// Quest leave path after the tap: achievement task, campaign task, friend request,
        /// particle unload, then the main scene. The campaign task is read when its step runs,
        /// after registration has set it.
        /// </summary>
        private IEnumerator QuestEndProcess()
        {
            return Routine2.Serial(
                MainBattleBridge.ArcievementTask ?? Routine2.Empty(),
                Routine2.Lazy(() => CampaingTask ?? Routine2.Empty()),
                ApplyHelperAsFriend(),
                CleanBattleParticles(),
                Routine2.Func(BackToMain)
            );
        }

        /// <summary>
        /// Resets the opponent's expanded HP and tries to spend the continue item; ConsumeStarDust
        /// decides whether the battle restarts or the tap wait repeats.
        /// </summary>
        private IEnumerator RetryProcess()
        {
            return Routine2.Func(() =>
            {
                _gameMaster.OpponentsDeck.ResetExpandedHP();
                ConsumeStarDust();
            });
        }

        /// <summary>
        /// Restores the system screen sleep timeout when leaving this state.
        /// </summary>
        public override void TearDown()
        {
            Screen.sleepTimeout = SleepTimeout.SystemSetting;
        }

        /// <summary>
        /// Skipped in simulation and during recovery. Otherwise it removes skill displays, status
        /// icons, the enemy back-stage pieces, auras and active board particles, then yields one
        /// frame.
        /// </summary>
        private IEnumerator CleanBattleUI()
        {
            if (PvP.Instance.IsSimulation) yield break;
            if (IsRecovering) yield break;
            SkillDisplayPresentation.Destroy();
            PlayerUI.Instance.Icon_status.Clear();
            EnemyUI.Instance.Icon_status.Clear();
            EnemyUI.Instance.RemoveBackStagePieceAll();
            AuraDisplay.DestroyAll();
            ParticleManager.Instance.DestroyActiveBoardParticleAll();
            yield return null;
        }

        /// <summary>
        /// Unloads the battle particle bundles, then yields one frame.
        /// </summary>
        private IEnumerator CleanBattleParticles()
        {
            AssetBundleUtils.UnloadBattleParticle();
            yield return null;
        }

        /// <summary>
        /// Builds the boss's after-battle lines as a balloon sequence, or an empty routine when
        /// none apply.
        /// </summary>
        protected override IEnumerator BossSerif()
        {
            BattleInitialInfo battleEnv = _gameMaster.BattleEnv;
            if (ApplicationSettings.IsGameModePvP)
            {
                return Routine.Empty();
            }
            else if (ApplicationSettings.IsGameModeHowToBattle && _gameMaster.Battle.IsClear ||
                    !ApplicationSettings.IsGameModeHowToBattle && !ApplicationSettings.IsGameModePvP &&
                    (!_gameMaster.Battle.IsClear && !(_gameMaster.Battle.IsLose && battleEnv.HasOpponentWinSerif_After)))
            {
                // How-to ends here on clear. Other non-PvP modes go on only after a clear, or
                // after a loss when the opponent has win lines. Example: an intermediate quest WIN
                // is neither, so no lines are shown.
                return Routine2.Empty();
            }
            else if (IsRecovering)
            {
                // A recovered session shows no lines.
                return Routine2.Empty();
            }
            else if (battleEnv.Serif_After == null)
            {
                return Routine.Empty();
            }
            else if (battleEnv.Serif_After.Count == 0)
            {
                return Routine.Empty();
            }
            else if (battleEnv.Serif_After.Count(s => !string.IsNullOrEmpty(s.Value)) == 0)
            {
                // A list whose entries all have empty text shows nothing.
                return Routine2.Empty();
            }

            // The balloon starts hidden and appears after a 0.5 s wait, in the same step that
            // removes the result banner.
            EnemyBalloon balloon = EnemyBalloon.Create();
            balloon.visible = false;
            // A player CLEAR maps to LOSE for the opponent and every other result to CLEAR. Lines
            // tagged NONE always show, others only when they match. Example: player LOSE gives
            // CLEAR, so lines tagged CLEAR or NONE are kept.
            var opponentResult = (_gameMaster.Battle.Result == BattleResult.CLEAR) ?
                BattleResult.LOSE :
                BattleResult.CLEAR;

            var routine = Routine2.Serial(
                Routine2.Wait(0.5f),
                Routine2.Func(() =>
                {
                    RemoveResultView();
                    balloon.visible = true;
                    UniSWFUtils.StartInteraction();
                    if (ApplicationSettings.IsGameModeFirstPlay)
                    {
                        AudioManager.PlayAudioEvent("sfx_btl1001", false);
                        playStartTime = Time.realtimeSinceStartup;
                    }
                })
            );

            // Each kept line is split on newlines into balloon pages, and its boss action runs in
            // parallel with showing it and waiting for a tap; lines play in list order.
            battleEnv.Serif_After
                .FindAll(x => !string.IsNullOrEmpty(x.Value) && (x.Result == BattleResult.NONE || x.Result == opponentResult))
                .ForEach(s =>
                {
                    routine.Add(Routine.Parallel(
                        balloon.AddBalloon(new List<string>(s.Value.Split('\n'))),
                        Routine2.Lazy(() => BossAction.DoExec(s.Action)),
                        balloon.ShowNext(),
                        balloon.WaitTap()
                    ));
                });

            // Interaction is stopped and the balloon disposed only after every line has been
            // tapped through.
            routine.Add(Routine.Func(UniSWFUtils.StopInteraction));
            routine.Add(balloon.Dispose());

            // In first play, the last step holds until 6 seconds have passed since the voice
            // started.
            if (ApplicationSettings.IsGameModeFirstPlay)
            {
                routine.Add(WaitToSpeak(6f));
            }

            return routine;
        }

        /// <summary>
        /// Polls once per frame until waitTime seconds of real time have passed since
        /// playStartTime, and returns at once if they already have. Example: voice at 10.0 s and
        /// lines done at 13.5 s wait until 16.0 s.
        /// </summary>
        private IEnumerator WaitToSpeak(float waitTime)
        {
            while (waitTime > Time.realtimeSinceStartup - playStartTime)
            {
                yield return null;
            }
        }

        /// <summary>
        /// Picks the boss voice. CLEAR gives lostAsEnemy, and WIN gives lostAsEnemy only when
        /// BattleID equals BattleTotal, else no voice. Any other result gives wonAsEnemy. Example:
        /// a WIN in battle 2 of 3 plays no voice. First play never plays a voice, and a PvP win
        /// also runs the boss DIE action.
        /// </summary>
        private IEnumerator BossAnimation()
        {
            var boss = GetBossCard();
            var total = _gameMaster.BattleEnv.BattleTotal;
            string voiceType = _gameMaster.Battle.IsClear ? "lostAsEnemy" : _gameMaster.Battle.IsWin ? _gameMaster.Battle.BattleID != total ? string.Empty : "lostAsEnemy" : "wonAsEnemy";

            return Routine2.Parallel(
                !ApplicationSettings.IsGameModeFirstPlay ? (voiceType == string.Empty) ? Routine2.Empty() :
                Routine2.Func(() => AudioUtils.PlayBattleVoice(boss.CharacterVoice, voiceType)) : Routine2.Empty(),
                (_gameMaster.Battle.IsWin && ApplicationSettings.IsGameModePvP) ? BossAction.DoExec(BattleUIAction.DIE) : Routine2.Empty()
            );

        }

        /// <summary>
        /// Skipped in simulation and during recovery. The banner is built lazily when the step
        /// runs.
        /// </summary>
        private IEnumerator AddResultView()
        {
            return (PvP.Instance.IsSimulation || IsRecovering) ?
                Routine2.Empty() :
                Routine2.Lazy((() =>
                {
                    RemoveResultView();
                    // Win or clear shows the result from the player region with the player UI
                    // first. Otherwise a LOSE banner is shown from the opponent region with the
                    // UIs swapped, the BGM stops and the player's auras are hidden.
                    if (_gameMaster.Battle.IsWinOrClear)
                    {
                        resultView = BattleResultView.Create(_gameMaster.Battle.Result, _gameMaster.PlayersRegion,
                            BackstagePresentation.PlayerBS.BattleUI,
                            BackstagePresentation.EnemyBS.BattleUI);
                        AudioManager.PlayAudioEvent("jingle001", false);
                    }
                    else
                    {
                        resultView = BattleResultView.Create(BattleResult.LOSE, _gameMaster.OpponentsRegion,
                            BackstagePresentation.EnemyBS.BattleUI,
                            BackstagePresentation.PlayerBS.BattleUI);
                        AudioUtils.StopBGM();
                        AudioManager.PlayAudioEvent("sfx_me002", false);

                        BackstagePresentation.PlayerBS.BattleUI.HideAuraDisplayAll();
                    }

                    return resultView.Show;
                }));
        }

        /// <summary>
        /// Progress runs before registration, so rewards and snapshots from progress exist before
        /// the registration call.
        /// </summary>
        private IEnumerator CallAPI()
        {
            return Routine2.Serial(
                CallProgress(),
                CallRegist()
                );
        }

        /// <summary>
        /// Wraps the progress API in the native indicator; the API routine is built lazily so it
        /// uses the battle state at run time.
        /// </summary>
        private IEnumerator CallProgress()
        {
            return Routine2.Serial(
                Routine2.Func(() => NativeIndicatorUtils.Appear(1)),
                Routine2.Lazy(() => MainBattleBridge.CallBattleProgressAPI(_gameMaster.BattleEnv, _gameMaster.Battle, _gameMaster.PlayersDeck, _gameMaster.ReversalCountModel, new BattleKPIDTO(_gameMaster.BattleKPI),
                    (rewards, rewardCards) =>
                    {
                        // A GIVEUP records END with no recovery, and a WIN records START_QUEST
                        // with NEXT_BATTLE_RECOVERING so a restart resumes at the next battle.
                        _gameMaster.RewardRegistry.SetRewards(rewards, rewardCards, null, null);
                        if (_gameMaster.Battle.Result == BattleResult.GIVEUP)
                        {
                            _snapshoot.RecordSnapshoot(State.END, _gameMaster, RecoveryState.NO_NEED_RECOVERY, true, true);
                        }
                        else if (_gameMaster.Battle.Result == BattleResult.WIN)
                        {
                            _snapshoot.RecordSnapshoot(State.START_QUEST, _gameMaster, RecoveryState.NEXT_BATTLE_RECOVERING, true, false);
                        }
                    },
                    () =>
                    {
                        // On failure the ending sequence is stopped before going to the main
                        // scene, so none of its later steps run.
                        if (EndingTask != null)
                        {
                            EndingTask.Stop();
                        }
                        BackToMain();
                    })),
                Routine2.Func(NativeIndicatorUtils.Disappear)
                );
        }

        /// <summary>
        /// Chooses PvP or quest registration when the step runs, inside the native indicator.
        /// </summary>
        private IEnumerator CallRegist()
        {
            return Routine2.Serial(
                Routine2.Func(() => NativeIndicatorUtils.Appear(1)),
                Routine2.Lazy(() =>
                    ApplicationSettings.IsGameModePvP ? CallRegist_PvP() : CallRegist_Quest()
                ),
                Routine2.Func(NativeIndicatorUtils.Disappear)
            );
        }

        /// <summary>
        /// finalTask starts as an empty parallel routine placed after the API call. The callbacks
        /// add to it, so it runs what they queued: on failure, stop and go to the main scene; on
        /// success, leave the PvP session.
        /// </summary>
        private IEnumerator CallRegist_PvP()
        {
            var finalTask = Routine2.Parallel();
            return Routine2.Serial(
               MainBattleBridge.CallPvPRegistAPI(_gameMaster.Battle.BattleNO, _gameMaster.Battle.Result, false,
                   _gameMaster.PlayersDeck, _gameMaster.OpponentsDeck, _gameMaster.ReversalCountModel, new BattleKPIDTO(_gameMaster.BattleKPI),
                   false,
                   (e) =>
                   {
                       finalTask.Add(Routine2.Func(() =>
                       {
                           EndingTask.Stop();
                           BackToMain();
                       }));
                   },
                   (campaign, penalty, res, isfriend, rewardRegistry) =>
                   {
                       _gameMaster.RewardRegistry.SetRewards(rewardRegistry);
                       if (_gameMaster.BattleEnv.HasHelper)
                       {
                           // The flag is ORed, so a friend already marked stays marked.
                           _gameMaster.BattleEnv.HelperModel.IsFriend |= isfriend;
                       }
                       else
                       {
                           Debug.LogError("友達かどうかフラグを立てようとしたが_gameMaster.BattleEnv.HelperModelがない");
                       }
                       // Stored for the Lazy campaign step that runs after the tap on the clear
                       // view.
                       PvPCampaingTask = campaign;
                       finalTask.Add(PvP.Instance.Leave());
                   },
                   null),
               finalTask);
        }

        private IEnumerator CallRegist_Quest()
        {
            // Only CLEAR and LOSE register; any other result yields an empty routine.
            switch (_gameMaster.Battle.Result)
            {
                case BattleResult.CLEAR:
                case BattleResult.LOSE:
                    return MainBattleBridge.CallBattleRegistAPI(_gameMaster.Battle, (resultModel) =>
                     {
                         var data = MainBattleBridge.ConvertRewardModel(resultModel);
                         _gameMaster.RewardRegistry.SetRewards(data);
                         // After a successful registration the END snapshot needs no recovery, and
                         // the campaign reward task is kept for QuestEndProcess.
                         _snapshoot.RecordSnapshoot(State.END, _gameMaster, RecoveryState.NO_NEED_RECOVERY, true, true);
                         CampaingTask = CamaignReward.LilliaRewardTask(resultModel.Campaign);
                     },
                     () =>
                     {
                         if (EndingTask != null)
                         {
                             EndingTask.Stop();
                         }
                         BackToMain();
                     });

                default:
                    return Routine2.Empty();
            }
        }

        /// <summary>
        /// Shows the indicator and removes the result banner before the clear view is built.
        /// </summary>
        private IEnumerator PrepareClearView()
        {
            return Routine2.Func(() =>
            {
                ApplicationUtils.ShowIndicator(0f);
                RemoveResultView();
            });
        }

        /// <summary>
        /// PvP only: connects the clear view to the end touch mediator; the explicit cast throws if
        /// the view does not implement IColleague.
        /// </summary>
        private IEnumerator PrepareBattleEndMediator()
        {
            return Routine2.Func(() =>
            {
                BattleEndTouchEventMediator.Instance.Initialize(_gameMaster);
                BattleEndTouchEventMediator.Instance.AddColleague((IColleague)clearView);
            });
        }

        /// <summary>
        /// The first step creates the clear view. The rest is wrapped in Lazy because
        /// clearView.Show() must be called after that assignment, not when this chain is built.
        /// </summary>
        private IEnumerator ShowClearView()
        {
            var battleEnv = _gameMaster.BattleEnv;
            // 結果を表示する視点への切り替えが終わり次第、リザルト画面と後処理を同時に行う
            return Routine2.Serial(
                Routine2.Func(() =>
                {
                    if (_main.OtherCam != null)
                    {
                        _main.OtherCam.SetActive(true);
                    }
                    UniSWFUtils.StartInteraction();

                    // The quest title is formatted as area then stage in dashes, for example
                    // "Forest -Gate-".
                    this.clearView =
                        ApplicationSettings.IsGameModePvP
                            ? MainBattleBridge.CreatePvPResultView(_gameMaster.Battle.Result,
                                _gameMaster.RewardRegistry)
                            : BattleClearView.Create(_gameMaster.Battle.Result, _gameMaster.Battle.IsFirstPlay,
                                _gameMaster.Battle.IsRetryEnable, _gameMaster.BattleEnv.IsEvent,
                                _gameMaster.RewardRegistry.Rewards,
                                _gameMaster.RewardRegistry.FstTmRewards,
                                _gameMaster.RewardRegistry.RankUpInfo,
                                string.Format("{0} -{1}-", battleEnv.AreaName, battleEnv.StageName));

                    ApplicationUtils.RemoveIndicator();
                }),
                Routine2.Parallel(
                    Routine2.Lazy(() =>
                    {
                        return Routine2.Serial(
                            ApplicationSettings.IsGameModePvP ? PrepareBattleEndMediator() : Routine2.Empty(),
                            BattleBGM.LoadSpecificBanks(_gameMaster),
                            Routine2.Lazy(() =>
                            {
                                return BattleBGM.PlayEndingSound(_gameMaster);
                            }),
                            Routine2.Parallel(
                                // クリア画面を動かす
                                clearView.Show(),
                                // プレイヤーUIを非表示にする
                                UIPresentation.SlideOut(PlayerType.PLAYER_AND_OPPONENT, true)
                            ),

                            Routine2.Func(() =>
                            {
                                // After the view appears and the UI slides out, the piece atlas is
                                // hidden and the battle object pool and world are destroyed.
                                PieceAtlas.SetVisible(_gameMaster.Battle.BattleID, false);

                                BattleObjectPool.Destroy();
                                BattleWarmup.ClearPool();
                                WorldScene.DestroyWorld();
                            }),

                            // クエスト限定処理
                            Routine2.Lazy(() =>
                            {
                                // The extra task runs only when it is set and the view is a quest
                                // BattleClearView.
                                return (ExtraEndingTask != null) && clearView is BattleClearView ?
                                ExtraEndingTask(((BattleClearView)clearView).FstTimeRewardLabelGlobalLoc) :
                                Routine2.Empty();
                            })
                        );
                    })
                )
                );
        }

        /// <summary>
        /// Waits for a tap that ends the wait or the back key. In how-to mode IsWaiting stays
        /// false, so the listener is added and removed without waiting.
        /// </summary>
        private IEnumerator WaitTapClearView()
        {
            IsWaiting = false;
            IsRetry = false;

            // ヒットエリアの大部分を覆う面を画面中央に配置しているのでバブリングアップするイベントハンドラを登録すれば ok
            IsWaiting = !ApplicationSettings.IsGameModeHowToBattle;
            ((EventDispatcher)clearView).addEventListener(MouseEvent.MOUSE_DOWN, MouseEventHandler);
            // The back key is enabled only while the wait runs.
            EnabledBackHardKey(true);
            while (IsWaiting) { yield return null; }
            ((EventDispatcher)clearView).removeAllEventListeners(MouseEvent.MOUSE_DOWN);
            EnabledBackHardKey(false);
        }

        /// <summary>
        /// The back key ends the wait without setting IsRetry, so it takes the same path as
        /// leaving.
        /// </summary>
        protected override void OnBackHardKeyEvent(object sender, HardKeyBackEventArgs args)
        {
            IsWaiting = false;
            base.OnBackHardKeyEvent(sender, args);
        }

        /// <summary>
        /// The clicked object's name decides the outcome; the branches are tested in order, and the
        /// reward branch never ends the wait.
        /// </summary>
        private void MouseEventHandler(CEvent e)
        {
            var target = (DisplayObject)e.target;
            var name = target.name;

            PlayTapSound(name);

            if (ApplicationSettings.IsGameModeQuest && _gameMaster.Battle.IsClear && name.Contains("reward_"))
            {   // 戦闘がクエストで、クリアで、報酬発行されていたらカード詳細を開く
                // The reward name is split on underscores: the last part is the unique id and the
                // second is the type; for example, "reward_CARD_12" gives id "12" and type "CARD".
                var rid = name.Split('_').Last();
                var att = name.Split('_')[1];
                var reward = _gameMaster.RewardRegistry.RewardCards.FirstOrDefault(c => c.UqId == rid);
                if (reward == null)
                {
                    if (att == "EVOITEM")
                    {
                        MainBattleBridge.ShowEvItemNamePlate(rid, target, target.parent);
                    }
                    else
                    {
                        Debug.LogWarning(string.Format("reward card[{0}]'s not found in Bridge.", rid));
                    }
                }
                else
                {
                    // Taps are switched off while the card detail is open and switched back on in
                    // its close callback, so taps under the detail do not end the wait.
                    var dispatcher = (EventDispatcher)clearView;
                    dispatcher.removeAllEventListeners(MouseEvent.MOUSE_DOWN);
                    MainBattleBridge.ShowCardDetail(reward, () =>
                    {
                        dispatcher.addEventListener(MouseEvent.MOUSE_DOWN, MouseEventHandler);
                    });
                }
                AudioManager.PlayAudioEvent("sfx_sys002", false);
            }
            else if (ApplicationSettings.IsGameModeQuest && !_gameMaster.Battle.IsRetryEnable && _gameMaster.Battle.IsLose)
            {   // 戦闘がクエストで、リトライできないなら
                // A quest loss without retry ends only on the top button and never retries.
                IsRetry = false;
                IsWaiting = name != "btn_top";
            }
            else if (_gameMaster.Battle.IsWinOrClear || ApplicationSettings.IsGameModePvP)
            {   // どうあがいてもリトライできないなら
                // After a win or clear, or in any PvP battle, only the top button ends the wait.
                IsWaiting = name != "btn_top";
            }
            else
            {
                // A loss that allows retry: retry ends the wait with IsRetry set, give-up ends it
                // without, and any other tap keeps waiting.
                if (name == "btn_retry")
                {
                    IsRetry = true;
                    IsWaiting = false;
                }
                else
                {
                    IsWaiting = name != "btn_giveup";
                }
            }
        }

        /// <summary>
        /// Plays a click only for the three result buttons, using the stage's own click sound when
        /// set.
        /// </summary>
        private void PlayTapSound(string type = null)
        {
            switch (type)
            {
                case "btn_giveup":
                case "btn_retry":
                case "btn_top":
                    var soundName = string.IsNullOrEmpty(_gameMaster.BattleEnv.StageSelectClick) ? "sfx_sys002" : _gameMaster.BattleEnv.StageSelectClick;
                    AudioManager.PlayAudioEvent(soundName, true);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Spends the continue item through MainBattleBridge. On success the board is torn down and
        /// this battle's board setup is marked undone so it is rebuilt, then the battle restarts.
        /// On failure the clear view is waited on again and the same choice repeats, registering
        /// the loss if retry is not chosen.
        /// </summary>
        private void ConsumeStarDust()
        {
            MainBattleBridge.UseContinueGameItem(UniSWFUtils.StageRef, (isSuccess) =>
            {
                if (isSuccess)
                {
                    BattleState.DestroyBoardCntrl();
                    _snapshoot.DoneSetupBoardArrangement[_gameMaster.Battle.BattleID] = false;
                    _snapshoot.Mode = SnapShootMode.RECORD;
                    Resources.UnloadUnusedAssets();
                    BackToBattle();
                }
                else
                {
                    UnityUtils.StartCoroutine(Routine2.Serial(
                        WaitTapClearView(),
                        Routine2.Lazy(() =>
                        {
                            return (IsRetry) ?
                            RetryProcess() :
                            (Routine2.Serial(
                            CallRegist(),
                            QuestEndProcess()));
                        })
                    ));
                }
            }, () =>
            {
                // This callback resets the battle for retry, keeps the opponent HP for the quest
                // state and records a retry snapshot.
                _gameMaster.Battle.Retry();
                QuestState.OpponentHP = _gameMaster.OpponentsDeck.CurrentHP;
                _snapshoot.RecordSnapshoot(State.START_QUEST, _gameMaster, RecoveryState.RETRY_RECOVERING, true, true);
            });
        }

        private void RemoveClearView()
        {
            // Null check makes repeated removal harmless.
            if (clearView == null) return;
            clearView.Destroy();
            clearView = null;
        }

        private void RemoveResultView()
        {
            if (resultView == null) return;
            resultView.Destroy();
            resultView = null;
        }

        /// <summary>
        /// クリア画面を開いた後に呼ばれる。
        /// クエストモードかつ、クリアなら常に友達かどうかフラグを立てる。
        /// クエストモードかつ、リトライ可能かつ、クリアしていないなら友達かどうかフラグを立てない。
        /// PvPモードなら、自身もしくは相手が相手のサポートとして使用していたら、友達かどうかフラグを立てる。
        /// </summary>
        private IEnumerator ApplyHelperAsFriend()
        {
            // How-to battles never send friend requests.
            if (ApplicationSettings.IsGameModeHowToBattle)
            {
                yield break;
            }
            // A quest not cleared that still allows retry sends no request.
            if (ApplicationSettings.IsGameModeQuest && !_gameMaster.Battle.IsClear && _gameMaster.Battle.IsRetryEnable)
            {
                yield break;
            }

            BattleInitialInfo battleInfo = _gameMaster.BattleEnv;
            if (battleInfo.HasHelper && battleInfo.IsHelperFriend)
            {
                Debug.Log("[Battle] 既に友達 (BattleEnv.IsHelperFriend)");
                yield break;
            }

            bool waiting = true;
            // The opponent counts as an NPC if the live PvP session or the PvP snapshot says so,
            // which also covers a recovered session.
            var isOpponentNPC = ApplicationSettings.IsGameModePvP &&
                                (PvP.Instance.IsOpponentNPC || _snapshoot.PvP.IsOpponentNPC);

            MainBattleBridge.ApplyFriend(
                isOpponentNPC,
                _gameMaster.BattleEnv,
                battleInfo.HelperCard,
                UniSWFUtils.StageRef,
                (b) => { waiting = false; });

            // The routine ends only when ApplyFriend calls its callback.
            while (waiting)
            {
                yield return null;
            }
        }

        /// <summary>
        /// Re-enters the battle: clears campaign tasks and both views, switches snapshots to
        /// RECORD, changes to START_UP, destroys both HP bars and unloads unused assets under the
        /// indicator.
        /// </summary>
        private void BackToBattle()
        {
            ApplicationUtils.ShowIndicator();
            PvPCampaingTask = null;
            CampaingTask = null;
            RemoveClearView();
            RemoveResultView();
            _snapshoot.Mode = SnapShootMode.RECORD;
            ChangeState(State.START_UP);
            PlayerUI.DestroyHpBar();
            EnemyUI.DestroyHpBar();

            Resources.UnloadUnusedAssets();
            ApplicationUtils.RemoveIndicator();
        }

        /// <summary>
        /// Called from many callbacks; the work runs in a coroutine so the caller returns at once.
        /// </summary>
        private void BackToMain()
        {
            UnityUtils.StartCoroutine(BackToMainCoroutine());
        }

        private IEnumerator BackToMainCoroutine()
        {
            // A call made after the state has changed does nothing.
            if (CurrentState != this) { yield break;  }
            MainBattleBridge.ShowLoading();
            yield return null;

            if (!_gameMaster.BattleEnv.IsEvent)
            {   // イベントのエンディングリザルトはBridge側で数字を見せる必要があるため,先にセットしておく
                // Any result other than CLEAR is reported as LOSE, so a WIN or GIVEUP reaches the
                // bridge as LOSE.
                MainBattleBridge.QuestResult = (_gameMaster.Battle.IsClear) ? BattleResult.CLEAR : BattleResult.LOSE;
            }

            if (_snapshoot != null)
            {
                _snapshoot.Mode = SnapShootMode.RECORD;
            }

            PvPCampaingTask = null;
            CampaingTask = null;
            // The static hook is cleared too, so it lasts one battle.
            ExtraEndingTask = null;
            TouchEventMediator.Instance.Destroy();
            BattleEndTouchEventMediator.Instance.Destroy();
            // Teardown is spread over several frames with a yield between groups of steps.
            yield return null;

            RemoveClearView();
            RemoveResultView();
            yield return null;

            AudioUtils.StopJingle();
            if (!ApplicationSettings.IsGameModeFirstPlay && !ApplicationSettings.IsGameModeHowToBattle)
            {
                // First play and how-to leave without starting the main BGM.
                AudioUtils.PlayBGM("mus014");
            }

            MainBattleBridge.HideLoading();

            BattleObjectPool.Destroy();

            // The coroutine finishes only when the main scene has loaded.
            var loadAsync = SceneManager.LoadSceneAsync("Main");
            yield return loadAsync;
        }
    }
}
