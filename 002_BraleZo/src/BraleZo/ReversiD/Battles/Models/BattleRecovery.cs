/*
 * Restores an interrupted battle from a saved snapshot. It decides whether a quest needs recovery,
 * loads and checks the quest or PvP snapshot, and then either hands it to BattleMain to resume or
 * falls back to the main scene through Exit. Once a battle resumes, RecoveryView builds a
 * coroutine that rebuilds the board's presentation from the snapshot's GameMaster: atlases first,
 * then backstage and on-board character assets, then keep particles, special cells, clock views,
 * HP-bar protections, status icons and curse effects. Retry and next-battle recoveries stop after
 * the atlas and backstage steps. Exit is where NO_NEED_RECOVERY is recorded and the Main scene is
 * loaded.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

using SimpleJSON;

using BraleZo.ReversiD.Battles.Presentations;
using BraleZo.ReversiD.Battles.Views;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Skills;
using BraleZo.ReversiD.Skills.Effects;

using GameBoardCellView = BraleZo.ReversiD.Battles.Views.GameBoardCellView;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Bridge;
using BraleZo.ReversiD.Presentations;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.PvPs;
using BraleZo.ReversiD.Main.Models;

namespace BraleZo.ReversiD.Battles.Models
{
    public static class BattleRecovery
    {
        /// <summary>
        /// True only when a quest snapshot exists, the game mode is quest or still unknown, and the
        /// stored RecoveryState is one of the three recovering states. Any other state, such as
        /// NO_NEED_RECOVERY or NOUSE_HISTORY, yields false. The snapshot JSON is loaded and parsed
        /// again on every read.
        /// </summary>
        public static bool IsRequiredRecoveryQuest
        {
            get
            {
                if (!BattleSnapShoot.IsExistsQuestSnapshoot)
                {
                    return false;
                }

                // PvP and other known modes never trigger quest recovery, even when a quest
                // snapshot is stored.
                if (!ApplicationSettings.IsGameModeQuest && !ApplicationSettings.IsGameModeUnknown)
                {
                    return false;
                }

                var data = JSON.Parse(BattleSnapShoot.Load_Snapshoot(GameMode.QUEST));
                // The state is kept as an integer under the RecoveryState key and cast straight to
                // the enum.
                var state = (RecoveryState)data["RecoveryState"].AsInt;
                var isRequiredRecovery = (state == RecoveryState.NORMAL_RECOVERING || state == RecoveryState.RETRY_RECOVERING || state == RecoveryState.NEXT_BATTLE_RECOVERING);

                return isRequiredRecovery;
            }
        }

        //====================================================================================
        #region QUEST

        /// <summary>
        /// QUESTを復元する
        /// </summary>
        /// <param name="exitToMain">QUESTが復元できない場合にメインに帰る</param>
        public static void RecoveryQuest(BattleMain main, bool exitToMain)
        {
            // QUEST・スナップショットを復元
            var snapshoot = RecoveryQuestHistory();

            // RecoveryQuestHistory returns null both when nothing deserializes and when loading
            // throws, so both cases lead to the same failure dialog. 不明 fills the history-version
            // slot of the message. Closing the dialog exits with a fresh, empty quest snapshot and
            // no second dialog.
            if (snapshoot == null)
            {
                // スナップショットがありません
                MainBattleBridge.CreateCommonDialog
                (
                    string.Format(AlertDefinition.EnumToMessage(AlertDefinition.Message.RECOVERY_QUEST_FAILED), "不明", "2.3.1"),
                    (o1, i1) =>
                    {
                        Exit(main, false, exitToMain, new BattleSnapShoot(GameMode.QUEST));
                    },
                    "閉じる"
                );
            }
            else
            {
                // A snapshot without Battle or BattleEnv cannot be resumed. It is first marked
                // NOUSE_HISTORY. Exit then records NO_NEED_RECOVERY through a new empty quest
                // snapshot when exitToMain is set, and no dialog is shown.
                if (snapshoot.GameMaster.Battle == null || snapshoot.GameMaster.BattleEnv == null)
                {
                    // スナップショットがありません
                    snapshoot.RecordSnapshoot(RecoveryState.NOUSE_HISTORY);
                    Exit(main, false, exitToMain, new BattleSnapShoot(GameMode.QUEST));
                    return;
                }

                var battle = snapshoot.GameMaster.Battle;
                var batttleNo = UserManager.Instance.User.BattleNo;
                // A restored battle that has no number is started with the user's current
                // BattleNo. When the user has no BattleNo, the battle is left as loaded.
                if (batttleNo != null && battle != null && battle.BattleNO == null)
                {
                    battle.Start(batttleNo);
                }

                var historyVersion = snapshoot.AppVersion ?? "不明";
                // Snapshots resume only when their AppVersion equals the literal 2.3.1. A missing
                // version becomes 不明 and therefore always fails this check.
                if ("2.3.1" != historyVersion)
                {
                    Debug.LogError($"ヒストリのappバージョンが不一致\napp: {"2.3.1"} history: {historyVersion}");

                    // バージョン不一致
                    MainBattleBridge.CreateCommonDialog
                    (
                        string.Format(AlertDefinition.EnumToMessage(AlertDefinition.Message.RECOVERY_QUEST_FAILED), historyVersion, "2.3.1"),
                        (o1, i1) =>
                        {
                            Exit(main, false, exitToMain, new BattleSnapShoot(GameMode.QUEST));
                        },
                        "閉じる"
                    );
                    return;
                }

                // A given-up battle in NORMAL_RECOVERING resumes at once, without the confirmation
                // dialog. Every other combination asks the player first.
                if (snapshoot != null && snapshoot.GameMaster.Battle.Result == BattleResult.GIVEUP && snapshoot.RecoveryState == RecoveryState.NORMAL_RECOVERING)
                {
                    snapshoot.Mode = SnapShootMode.RECOVERY;
                    main.StartRecovery(snapshoot.GameMaster, snapshoot);
                }
                else
                {
                    // パイクリバトルの再復元確認ダイアログ
                    ConfirmRecoveryBattle.CreateDialog(() =>
                    {
                        if (snapshoot == null)
                        {
                            Debug.LogError("ヒストリーがない");
                            Exit(main, true, exitToMain, new BattleSnapShoot(GameMode.QUEST));
                        }
                        else
                        {
                            // バトル再開
                            snapshoot.Mode = SnapShootMode.RECOVERY;
                            // Normal recovery resumes from the saved GameMaster. Retry and
                            // next-battle states clear the deck's skills and use the StartRecovery
                            // overload that takes only the snapshot.
                            if (snapshoot.RecoveryState == RecoveryState.NORMAL_RECOVERING)
                            {
                                main.StartRecovery(snapshoot.GameMaster, snapshoot);
                            }
                            else
                            {
                                snapshoot.Decks.ResetSkills();
                                main.StartRecovery(snapshoot);
                            }
                        }
                    },
                    () =>
                    {
                        // Declining the resume exits without the failure dialog.
                        Exit(main, false, exitToMain, new BattleSnapShoot(GameMode.QUEST));
                    });
                }
            }
        }

        #endregion

        //====================================================================================
        #region PvP

        public static BattleSnapShoot RecoveryPvP(bool exitToMain)
        {
            // Default result: an empty PvP snapshot with a fresh GameMaster. It is returned
            // unchanged when nothing is stored or loading fails, so this method never returns
            // null.
            var snapshoot = new BattleSnapShoot(GameMode.PVP)
            {
                GameMaster = new GameMaster(new Battle(), new BattleInitialInfo(), new RewardRegistry(), new PieceAtlasDifference())
            };

            try
            {
                var json = BattleSnapShoot.Load_Snapshoot(GameMode.PVP);
                var plainSnapshoot = BattleSnapShoot.DeserializeSnapshoot(json);

                if (plainSnapshoot == null)
                {
                    Debug.Log("[Recovery] pvp snapshoot is null !!!");
                    return snapshoot;
                }

                // Only a successfully deserialized snapshot replaces the default. It is switched
                // to RECOVERY mode before its PvP state and opponent are passed to PvP.Replace and
                // MainBattleBridge.
                plainSnapshoot.Mode = SnapShootMode.RECOVERY;
                snapshoot = plainSnapshoot;
                PvP.Replace(snapshoot.PvP);
                MainBattleBridge.SetPvPOpponent(snapshoot.PvPOpponent);
            }
            catch (Exception e)
            {
                Debug.LogError($"!!! PvP Recovery Failed !!!\n{e}");

                // Failure always requests the error dialog, and there is no BattleMain to reset.
                // Exit receives whichever snapshot is current: the empty default if loading or
                // deserializing threw, or the loaded one if PvP.Replace or SetPvPOpponent threw.
                Exit(null, true, exitToMain, snapshoot);
                return snapshoot;
            }

            return snapshoot;
        }

        #endregion

        //====================================================================================
        #region コンテンツ共通

        private static BattleSnapShoot RecoveryQuestHistory()
        {
            // Any exception while loading or deserializing is logged and turned into null, so
            // callers only need a null check.
            try
            {
                var json = BattleSnapShoot.Load_Snapshoot(GameMode.QUEST);
                var snapshoot = BattleSnapShoot.DeserializeSnapshoot(json);

                if (snapshoot == null)
                {
                    Debug.Log("[Recovery] quest questHistory is null !!!");
                    return null;
                }

                // The achievement task is disposed only when a snapshot was actually obtained.
                MainBattleBridge.DisposeArcievementTask();

                return snapshoot;
            }
            catch (Exception e)
            {
                Debug.LogError($"[Recovery] !!! Recovery Failed !!!\n{e}");
                return null;
            }
        }

        /// <summary>
        /// Resets the battle, when one is given, and clears PvP simulation in every case. The
        /// remaining steps run only when exitToMain is true: mark the given snapshot
        /// NO_NEED_RECOVERY, set the return target to BATTLE_TOP and load the Main scene. With
        /// reqDialog, the scene load waits until the player closes the failure dialog.
        /// </summary>
        private static void Exit(BattleMain main, bool reqDialog, bool exitToMain, BattleSnapShoot snapshoot)
        {
            if (main != null)
            {
                main.Reset();
            }

            PvP.Instance.IsSimulation = false;
            if (!exitToMain)
            {
                return;
            }

            snapshoot.RecordSnapshoot(RecoveryState.NO_NEED_RECOVERY);
            MainBattleBridge.SetBattleToMain(BattleToMain.BATTLE_TOP);
            if (reqDialog)
            {
                MainBattleBridge.CreateCommonDialog("バトルの復元に失敗しました", (o2, i2) =>
                {
                    SceneManager.LoadScene("Main");
                }, "閉じる");
            }
            else
            {
                SceneManager.LoadScene("Main");
            }

            return;
        }
        #endregion

        /// <summary>
        /// Builds one serial routine from the model-side data. allCells supplies each board cell's
        /// card, activeTraps lists the primary-skill ids whose traps are active, and the entry
        /// lists and regions feed the backstage warmup. battleId keys every character asset pool
        /// created here.
        /// </summary>
        public static IEnumerator RecoveryView
        (
            BattleSnapShoot snapshoot,
            List<ICell>     allCells,
            List<string>    activeTraps,
            List<ICard> entry_player,
            List<ICard> entry_opponent,
            Region region_player,
            Region region_opponent,
            IDeck   playersDeck,
            IDeck   enemysDeck
        )
        {
            // バトル中の再復元
            var battleId     = snapshoot.GameMaster.Battle.BattleID;
            var difference   = snapshoot.GameMaster.PieceAtlasDifference;
            // Retry and next-battle recoveries only rebuild both decks' atlases and the backstage.
            // The base warmup, the on-board characters and all board effects run only in the other
            // branch.
            if (snapshoot.RecoveryState == RecoveryState.RETRY_RECOVERING || snapshoot.RecoveryState == RecoveryState.NEXT_BATTLE_RECOVERING)
            {
                return Routine2.Serial
                (
                    BattleWarmup.AtlasTask(difference.InitializeAtlasMap(PlayerType.PLAYER,   playersDeck.AllCards,  firstPlay: false, isPvP: ApplicationSettings.IsGameModePvP)),
                    BattleWarmup.AtlasTask(difference.InitializeAtlasMap(PlayerType.OPPONENT, enemysDeck.AllCards, firstPlay: false, isPvP: ApplicationSettings.IsGameModePvP)),
                    RevoveryView_BackstageWarmUp(battleId, entry_player, entry_opponent, region_player, region_opponent)
                );
            }
            else
            {
                // Order matters here: base warmup, then both atlases, then backstage, then one
                // parallel step that creates a character pool for every view cell holding a piece.
                // Only after that come particles, cells, clocks, HP bars, status icons and curses.
                return Routine2.Serial
                (
                    BattleWarmup.WarmUp(alsoBasicParticles: false),
                    BattleWarmup.AtlasTask(difference.InitializeAtlasMap(PlayerType.PLAYER,   playersDeck.AllCards,  firstPlay: false, isPvP: ApplicationSettings.IsGameModePvP)),
                    BattleWarmup.AtlasTask(difference.InitializeAtlasMap(PlayerType.OPPONENT, enemysDeck.AllCards, firstPlay: false, isPvP: ApplicationSettings.IsGameModePvP)),
                    RevoveryView_BackstageWarmUp(battleId, entry_player, entry_opponent, region_player, region_opponent),
                    Routine2.Parallel
                    (
                        GameBoardView.Instance.AllCells
                            .Where(cell => cell.HasPiece)
                            .Select(cell =>
                                Routine2.Lazy(() =>
                                {
                                    GamePiece piece = cell.Piece;
                                    if (piece == null) return Routine2.Empty();

                                    // View and model cells are paired by Col and Row. For example,
                                    // the view cell at column 3, row 4 takes the card of the model
                                    // cell at column 3, row 4. A missing piece, model cell or card
                                    // yields an empty routine.
                                    ICell c = allCells.FirstOrDefault(cce => cce.Col == cell.Col && cce.Row == cell.Row);
                                    if (c == null) return Routine2.Empty();

                                    ICard card = c.Card;
                                    // A piece counts as the player's when its Region equals
                                    // region_player. The combo-skill flag comes from the
                                    // snapshot's prevented non-primary skills.
                                    var routine = card == null
                                        ? Routine2.Empty()
                                        : RecoveryCharaOnBoard(battleId, piece, card, c, activeTraps, piece.Region == region_player, IsPreventedCharaComboSkill(snapshoot, card.UqId));

                                    return routine;
                                })
                            )
                            .Cast<IEnumerator>()
                    ),
                    Routine2.Lazy(() => Routine2.Serial
                    (
                        RecoveryBoardParticle(snapshoot),
                        Routine2.Func(() => RecoveryCell(snapshoot)),
                        RecoveryClockView(snapshoot),
                        RecoveryHpBar(snapshoot),
                        RecoveryStatusIcons(snapshoot),
                        RecoveryCurse(snapshoot)
                    ))
                );
            }
        }

        /// <summary>
        /// True when some non-primary skill with the card's UqId is prevented. Primary skills never
        /// count.
        /// </summary>
        private static bool IsPreventedCharaComboSkill(BattleSnapShoot snapshoot, string cardUqId)
        {
            return snapshoot.GameMaster.TStateMachine.AllSkills.Any(skill =>
                !skill.IsPrimary && skill.IsPrevented && skill.UqId == cardUqId);
        }

        private static IEnumerator RevoveryView_BackstageWarmUp
        (
            int battleId,
            List<ICard> entry_player,
            List<ICard> entry_opponent,
            Region region_player,
            Region region_opponent
        )
        {
            // Both sides' backstage pools and charge effects are built in parallel. Their place in
            // the overall order comes from the caller's Serial.
            return Routine2.Lazy(() => Routine2.Parallel
            (
                RecoveryBackStage(battleId, entry_player,   region_player,   true),
                RecoveryBackStage(battleId, entry_opponent, region_opponent, false),
                ChargePresentation.AddChargeEffect(entry_player),
                ChargePresentation.AddChargeEffect(entry_opponent)
            ));
        }

        /// <summary>
        /// Each backstage card gets a pool with a detail view, but with no skill particle, no game
        /// piece and the combo-skill flag off.
        /// </summary>
        private static IEnumerator RecoveryBackStage(int battleId, IEnumerable<ICard> entry, Region region, bool isPlayersCard)
        {
            return Routine2.Parallel(
                        entry.Select(card => BattleWarmup.CreateCharaAssetPool(battleId, card, region, isPlayersCard, reqDetailVeiw: true, reqSkillParticle: false, gamepiece: null, isPreventedCharaComboSkill: false)));
        }

        private static IEnumerator RecoveryCharaOnBoard(int battleId, GamePiece piece, ICard card, ICell cell, IEnumerable<string> activeTraps, bool isPlayersCard, bool isPreventedCharaComboSkill)
        {
            // The pool must exist before the Func step retrieves it by battleId and card UqId,
            // which is why the two steps run serially.
            return Routine2.Serial(
                    BattleWarmup.CreateCharaAssetPool(battleId, card, piece.Region, isPlayersCard, reqDetailVeiw: true, reqSkillParticle: false, gamepiece: piece, isPreventedCharaComboSkill: isPreventedCharaComboSkill),
                    Routine2.Func(() =>
                    {
                        var pool = BattleWarmup.RetrieveCharaAssetPool(battleId, card.UqId);
                        GameChara chara = pool.Chara;
                        GameBoardView.Instance.AttachChara(cell.Location, chara, SubstanceMode.CAMERAZOOM);
                        piece.transform.localScale = GamePieceBehaviour.PIECE_SCALE;
                        piece.SyncAtlasToThumb();

                        // A trap counts as active when the card's primary skill UqId is in
                        // activeTraps. Only pieces whose trap is inactive get a character detail.
                        var isTrapActive = activeTraps.Contains(card.Skill_Primary.UqId);
                        piece.SetTrapStatus(isTrapActive, isPlayersCard);
                        if (!isTrapActive)
                        {
                                                BattlePresentation.CreateCharaDetail(piece, card, card.UqId);
                        }

                        piece.RecoverySkillIcon();
                    })
                );
        }

        #region 復元

        /// <summary>
        /// Shows persistent board particles again for keep skills that have a location and are
        /// primary, alive, unprevented, and either traps or clock watchers. Cells without a chara
        /// and skills without a particle id are skipped. Each FX appears at its cell with zero
        /// offset, unit scale and no rotation, tagged with the skill's UqId.
        /// </summary>
        private static IEnumerator RecoveryBoardParticle(BattleSnapShoot snapshoot)
        {
            if (snapshoot == null)
            {
                return Routine2.Empty();
            }

            return Routine2.Parallel
            (
                snapshoot.GameMaster.TStateMachine.AllSkills
                    .Where(skill => skill.IsKeep && skill.HasLocation && skill.IsPrimary && !skill.IsDead && !skill.IsPrevented &&
                                    (skill.IsTrap || skill.SkillDef.IsClockWatcher()))
                    .Select(skill =>
                    {
                        ILocation location = skill.Location;
                        GameBoardCellView cell = GameBoardView.Instance.GetCellByLocation(location);

                        if (cell.Chara == null)
                        {
                            return Routine2.Empty();
                        }

                        // 復元が必要なパーティクルは[Keep]属性
                        var particleId = ParticleManager.GetFxIdBySkill(skill, snapshoot.GameMaster.TrapComboStatusManager);
                        if (particleId == null)
                        {
                            return Routine2.Empty();
                        }

                        return ParticleManager.Instance.ShowOnBoardFX(particleId, cell, Vector3.zero, Vector3.one, Quaternion.identity, skill.UqId, false);
                    })
            );
        }

        /// <summary>
        /// Copies each model cell's special state onto its view cell. Buff cells get their tribe
        /// bonus; damage, heal, SAvoid and question cells get their special type; every cell that
        /// has a view gets its owner, including ordinary cells. A missing snapshot, GameMaster,
        /// board or view cell ends the step quietly.
        /// </summary>
        private static void RecoveryCell(BattleSnapShoot snapshoot)
        {
            if (snapshoot == null) return;

            var gm = snapshoot.GameMaster;
            if (gm == null) return;

            var board = gm.Board;
            if (board == null) return;

            GameBoardView boardView = GameBoardView.Instance;

            board.AllCells.ToList().ForEach(cell =>
            {
                GameBoardCellView cellView = boardView.GetCellByLocation(cell.Location);
                if (cellView == null) return;

                if (cell.IsBuffCell)
                {
                    cellView.Tribe = cell.TribeBonus;
                }
                else if (cell.IsDmgCell || cell.IsHealCell || cell.IsSAvoidCell || cell.IsQuestionCell)
                {
                    cellView.SpecialCellType = cell.SpecialCellType;
                }

                cellView.SpecialCellOwner = cell.SpecialCellOwner;
            });
        }

        /// <summary>
        /// Skipped when the snapshot's IsStartupOnMultipleBattleStage or
        /// IsRetryWithComsumedStartDust flag is set. RecoveryHpBar uses the same guards.
        /// </summary>
        private static IEnumerator RecoveryClockView(BattleSnapShoot snapshoot)
        {
            if (snapshoot == null)
            {
                return Routine2.Empty();
            }
            if (snapshoot.IsStartupOnMultipleBattleStage)
            {
                return Routine2.Empty();
            }
            if(snapshoot.IsRetryWithComsumedStartDust)
            {
                return Routine2.Empty();
            }

            var gm = snapshoot.GameMaster;
            if (gm == null) return Routine2.Empty();

            var stm = gm.TStateMachine;
            if (stm == null) return Routine2.Empty();

            // Each watcher invoking in state 10B, except those whose UqId contains _conv, looks up
            // the skill whose SkillDef is the watched clock definition. It adds a clock view with
            // the clock's Duration. A target that is not an AbstractClockSkillDef is skipped.
            stm.GetState("10B")
                .InvokingSkills
                .Where(skill => !skill.UqId.Contains("_conv"))
                .ToList()
                .ForEach(watcher =>
                    {
                        var clock        = watcher.Effect as Clock;
                        var watcherDef = clock.Target as AbstractClockSkillDef;
                        if (watcherDef == null) return;

                        var clockSkill = stm.AllSkills.FirstOrDefault(s => s.SkillDef == watcherDef);
                        BattlePresentation.AddClockView(clockSkill, clock.Duration);

                        return;
                    });

            // Each clock bomb in state 2L gets a clock view with duration 0, and its board cell
            // starts blinking.
            stm.GetState("2L").InvokingSkills.ForEach(clockbomb =>
            {
                BattlePresentation.AddClockView(clockbomb, 0);
                GameBoardView.Instance.GetCellByLocation(clockbomb.Location).StartBlinkClockView();
            });

            return AbstractClockView.ShowAll();
        }

        private static IEnumerator RecoveryHpBar(BattleSnapShoot snapshoot)
        {
            if (snapshoot == null)
            {
                return Routine2.Empty();
            }
            if (snapshoot.IsStartupOnMultipleBattleStage)
            {
                return Routine2.Empty();
            }
            if (snapshoot.IsRetryWithComsumedStartDust)
            {
                return Routine2.Empty();
            }
            var gm = snapshoot.GameMaster;
            return RecoveryHpBar(gm);
        }

        /// <summary>
        /// Adds protection skills back to the HP bars. A skill qualifies when it is PROTECTION
        /// type, keep, unprevented and alive, and is not a lifetime watcher, clock bomb, clock-bomb
        /// watcher or piece-flipped trigger. Protections in gm.PlayersRegion go to the player's bar
        /// and all others to the enemy's. This overload takes a GameMaster directly, without the
        /// snapshot guards.
        /// </summary>
        public static IEnumerator RecoveryHpBar(GameMaster gm)
        {
            if (gm == null)
            {
                return Routine2.Empty();
            }

            var stm = gm.TStateMachine;
            if (stm == null)
            {
                return Routine2.Empty();
            }

            return Routine2.Parallel
            (
                stm.AllSkills
                    .Where(skill => skill.Type == SkillType.PROTECTION && skill.IsKeep && !skill.IsPrevented && !skill.IsDead &&
                                    !(skill.SkillDef is LifeTimeWatcherDef)           &&
                                    !(skill.SkillDef is ClockBombDef)                 &&
                                    !(skill.SkillDef is ClockBombWatcherDef)          &&
                                    // パイクリー
                                    !(skill.SkillDef.IsPieceFlippedTrigger()))
                    .Select(protection =>
                    {
                        return protection.Region == gm.PlayersRegion
                            ? PlayerUI.Instance.Hpbar.AddKeepProtection(protection)
                            : EnemyUI.Instance.Hpbar.AddKeepProtection(protection);
                    })
            );
        }

        /// <summary>
        /// Adds a status icon for every primary, alive, unprevented skill whose NeedIcon is set,
        /// passing gm.PlayersRegion and false.
        /// </summary>
        private static IEnumerator RecoveryStatusIcons(BattleSnapShoot snapshoot)
        {
            GameMaster gm = snapshoot.GameMaster;
            return Routine2.Parallel
            (
                gm.TStateMachine.AllSkills
                    .Where(s => s.NeedIcon && !s.IsDead && !s.IsPrevented && s.IsPrimary)
                    .Select(s => StatusIconPresentation.AddStatusIcon(s, gm.PlayersRegion, false))
            );
        }

        private static IEnumerator RecoveryCurse(BattleSnapShoot snapshoot)
        {
            TurnStateMachine stm = snapshoot.GameMaster.TStateMachine;
            var backstage_player = snapshoot.GameMaster.PlayersDeck.BackStage;
            var backstage_enemy  = snapshoot.GameMaster.OpponentsDeck.BackStage;
            // Skills invoking in state 2M that have a SpecificPicker method are grouped by the
            // card each picker holds. The size of a group is therefore the number of curses on
            // that card.
            var recoveryCurses = stm.GetState("2M").InvokingSkills
                .Select(skill => SkillUtils.GetMethod<SpecificPicker>(skill))
                .Where(method => method != null)
                .Cast<SpecificPicker>()
                .GroupBy(specificPicker => specificPicker.Value<ICard>());

            return Routine2.Parallel
            (
                recoveryCurses.Select(group =>
                {
                    ICard card = group.Key;
                    if (card == null) return Routine2.Empty();
                    string uqid = card.UqId;
                    // The card's owner is found by searching each backstage for its UqId, player
                    // side first. For example, three pickers on one player backstage card give
                    // PlayerUI.CurseEffect(uqid, 0, 3). A card found in neither backstage gets
                    // nothing.
                    if(backstage_player.AllEntries.Any(bsPiece => bsPiece.UqId == uqid))
                    {
                        return PlayerUI.Instance.CurseEffect(uqid, 0, group.Count());
                    }
                    if(backstage_enemy.AllEntries.Any(bsPiece => bsPiece.UqId == uqid))
                    {
                        return EnemyUI.Instance.CurseEffect(uqid, 0, group.Count());
                    }
                    return Routine2.Empty();
                })
            );
        }

        #endregion
    }
}
