/*
 * Restores an interrupted battle from a saved snapshot. IsRequiredRecoveryQuest reads the stored
 * quest snapshot's RecoveryState to decide whether quest recovery applies. RecoveryQuest then
 * deserializes that snapshot and checks it against the current app version. It then resumes
 * directly, asks the player through ConfirmRecoveryBattle, or falls back to Exit, which resets the
 * battle and can reload the Main scene. RecoveryPvP loads the PvP snapshot the same way and pushes
 * the restored PvP state and opponent into shared instances. RecoveryView builds the coroutine
 * that rebuilds the visuals: asset pools and backstage pieces first, then board pieces, then
 * particles, cells, clocks, HP-bar protections and status icons from the snapshot's skill state.
 */
using BraleZo.ReversiD.Alerts;
using BraleZo.ReversiD.Bridge;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Localizing;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Presentations;
using BraleZo.ReversiD.PvPs;
using BraleZo.ReversiD.Skills.Effects;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;
using SimpleJSON;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace BraleZo.ReversiD.Models
{
    using CellList = List<ICell>;
    using CharaDictionary = Dictionary<int, MutableDeckModel>;
    using CardList = List<ICard>;

    public static class BattleRecovery
    {
        /// <summary>
        /// True only when a quest snapshot exists, the game mode is quest or unknown, and the
        /// stored RecoveryState is 1, 2 or 3; any other value means no quest recovery is needed.
        /// </summary>
        public static bool IsRequiredRecoveryQuest
        {
            get
            {
                if ( !BattleSnapShoot.IsExistsQuestSnapshoot )
                    return false;

                if ( !ApplicationSettings.IsGameModeQuest &&
                     !ApplicationSettings.IsGameModeUnknown )
                    return false;

                // The raw stored JSON is parsed here only to read one field; full deserialization
                // into a BattleSnapShoot happens later in RecoveryQuestHistory.
                JSONNode maker = SimpleJSON.JSON.Parse( BattleSnapShoot.Load_Snapshoot( GameMode.QUEST ) );

                int recoveryState = maker[ "RecoveryState" ].AsInt;

                Debug.Log( string.Format( "[Recovery] クエストへ遷移は必要か？:{0}", recoveryState ) );

                return
                ( recoveryState == 1 ||
                  recoveryState == 2 ||
                  recoveryState == 3 );
            }
        }

        /// <summary>
        /// Entry point for resuming a quest battle. main receives the restored state through
        /// StartRecovery. exitToMain is passed on to Exit, so a failed or declined recovery also
        /// records NO_NEED_RECOVERY and loads the Main scene instead of only resetting main.
        /// </summary>
        public static void RecoveryQuest( BattleMain main , bool exitToMain )
        {
            var snapshoot = RecoveryQuestHistory();

            // A null history means nothing was stored or deserializing threw. The dialog shows the
            // failure message with an unknown version, and closing it exits without a second
            // failure dialog.
            if ( snapshoot == null )
            {
                MainBattleBridge.CreateCommonDialog(
                    string.Format( AlertDefinition.Message.RECOVERY_QUEST_FAILED.EnumToMessage() , "不明" , "1.12.1" ) ,
                    ( o , i ) =>
                    {
                        Exit( main , false , exitToMain , new BattleSnapShoot( GameMode.QUEST ) );
                    } ,
                    "閉じる"
                 );

                return;
            }
            else
            {
                // A snapshot without a battle or battle environment cannot be resumed. It is
                // marked NOUSE_HISTORY before exiting, and no dialog is shown in this case.
                if ( snapshoot.GameMaster.Battle == null ||
                     snapshoot.GameMaster.BattleEnv == null )
                {
                    snapshoot.RecordSnapshoot( RecoveryState.NOUSE_HISTORY );

                    Exit( main , false , exitToMain , new BattleSnapShoot( GameMode.QUEST ) );

                    return;
                }

                Battle battle = snapshoot.GameMaster.Battle;
                string battleNo = UserManager.Instance.User.BattleNo;
                // If the restored battle has no battle number yet, it is started with the user's
                // current one. A battle that already has a number keeps it.
                if ( battleNo != null && battle != null )
                {
                    if ( battle.BattleNO == null )
                    {
                        battle.Start( battleNo );
                    }
                }
            }

            // A snapshot saved without a version is treated as unknown, which never equals the
            // current version string, so it always takes the mismatch path below.
            string appVersion = snapshoot.AppVersion ?? "不明";

            // Only snapshots written by exactly this app version are resumed. Any difference shows
            // the failure dialog with both versions and exits after it is closed.
            if ( "1.12.1" != appVersion )
            {
                Debug.LogError( string.Format( "ヒストリのappバージョンが不一致\napp: {0} history: {1}" , "1.12.1" , appVersion ) );
                MainBattleBridge.CreateCommonDialog(
                    string.Format( AlertDefinition.Message.RECOVERY_QUEST_FAILED.EnumToMessage() , appVersion , "1.12.1" ) ,
                    ( o , i ) =>
                    {
                        Exit( main , false , exitToMain , new BattleSnapShoot( GameMode.QUEST ) );
                    } ,
                    "閉じる"
                 );

                return;
            }

            // A battle that was given up while a normal recovery was under way is resumed at once
            // with its saved GameMaster, skipping the confirmation dialog.
            if ( snapshoot != null &&
                 snapshoot.GameMaster.Battle.Result == BattleResult.GIVEUP &&
                 snapshoot.RecoveryState == RecoveryState.NORMAL_RECOVERING )
            {
                snapshoot.Mode = SnapShootMode.RECOVERY;
                main.StartRecovery( snapshoot.GameMaster , snapshoot );
                return;
            }

            // The first callback runs when the player confirms resuming, the second when they
            // confirm discarding. ConfirmRecoveryBattle calls Release before invoking either one.
            ConfirmRecoveryBattle.CreateDialog( () =>
            {
                if ( snapshoot == null )
                {
                    Debug.LogError( "ヒストリーがない" );
                    Exit( main , true , exitToMain , new BattleSnapShoot( GameMode.QUEST ) );
                    return;
                }

                snapshoot.Mode = SnapShootMode.RECOVERY;

                Debug.Log( "[Recovery] 最初のステートへ遷移" );

                // NORMAL_RECOVERING resumes from the saved GameMaster. Any other state resets the
                // deck skills first and lets main rebuild from the snapshot alone.
                if ( snapshoot.RecoveryState == RecoveryState.NORMAL_RECOVERING )
                {
                    main.StartRecovery( snapshoot.GameMaster , snapshoot );
                }
                else
                {
                    snapshoot.Decks.ResetSkills();
                    main.StartRecovery( snapshoot );
                }
            } , () =>
            {
                Exit( main , false , exitToMain , new BattleSnapShoot( GameMode.QUEST ) );
            } );
        }

        /// <summary>
        /// Returns a snapshot on every path. When nothing is stored or loading throws, it is a
        /// fresh PvP snapshot with a new empty GameMaster; otherwise it is the stored one switched
        /// to RECOVERY mode. Only the exception path calls Exit.
        /// </summary>
        public static BattleSnapShoot RecoveryPvP( bool exitToMain )
        {
            var snapshoot = new BattleSnapShoot(GameMode.PVP );
            snapshoot.GameMaster = new GameMaster( new Battle() , new BattleInitialInfo() , new RewardRegistry() );
            try
            {
                var history = BattleSnapShoot.DeserializeSnapshoot( BattleSnapShoot.Load_Snapshoot(GameMode.PVP ) );
                if ( history == null )
                {
                    Debug.Log( "[Recovery] pvp snapshoot is null !!!" );
                    return snapshoot;
                }
                else
                {
                    history.Mode = SnapShootMode.RECOVERY;
                    snapshoot = history;

                    // The restored PvP state replaces the current PvP instance and the opponent is
                    // handed to the bridge; both become shared state for the rest of the battle.
                    PvP.Replace( snapshoot.PvP );
                    Debug.Log( "[Recovery] PvP を復元した" );

                    MainBattleBridge.SetPvPOpponent( snapshoot.PvPOpponent );
                    Debug.Log( "[Recovery] 対戦相手 を復元した" );
                }
            }
            catch ( Exception ex )
            {
                Debug.LogError( string.Format( "!!! PvP Recovery Failed !!!\n{0}" , ex ) );

                // main is null here, so Exit skips the reset. When exitToMain is set, it records
                // NO_NEED_RECOVERY on the empty snapshot and shows the failure dialog before
                // loading Main.
                Exit( null , true , exitToMain , snapshoot );

                return snapshoot;
            }

            return snapshoot;
        }

        /// <summary>
        /// Loads and deserializes the quest snapshot. It returns null both when nothing is stored
        /// and when anything throws, and RecoveryQuest handles both cases alike.
        /// </summary>
        static BattleSnapShoot RecoveryQuestHistory()
        {
            try
            {
                var snapshoot = BattleSnapShoot.DeserializeSnapshoot( BattleSnapShoot.Load_Snapshoot( GameMode.QUEST ) );
                if ( snapshoot == null )
                {
                    Debug.Log( "[Recovery] quest questHistory is null !!!" );
                    return null;
                }

                // Battle info is pushed to the bridge only after a snapshot was deserialized
                // successfully; the null and exception paths skip it.
                MainBattleBridge.SetBattleInfo();

                Debug.Log( "[Recovery] セッションを復元した" );

                return snapshoot;
            }
            catch ( Exception ex )
            {
                Debug.LogError( string.Format( "[Recovery] !!! Recovery Failed !!!\n{0}" , ex ) );
                return null;
            }
        }

        /// <summary>
        /// Common way out of recovery. Resetting main (when given) and turning off PvP simulation
        /// happen on every call. Only with exitToMain is the given snapshot recorded as
        /// NO_NEED_RECOVERY and the Main scene loaded, behind a failure dialog when reqDialog is
        /// true.
        /// </summary>
        static void Exit( BattleMain main , bool reqDialog , bool exitToMain , BattleSnapShoot snapshoot )
        {
            if ( main != null )
            {
                main.Reset();
            }

            PvP.Instance.IsSimulation = false;

            if ( !exitToMain )
                return;

            snapshoot.RecordSnapshoot( RecoveryState.NO_NEED_RECOVERY );

            if ( reqDialog )
            {
                MainBattleBridge.CreateCommonDialog( "バトルの復元に失敗しました" , ( o2 , i2 ) =>
                                    {
                                        SceneManager.LoadScene( "Main" );
                                    } , "閉じる" );
            }
            else
            {
                SceneManager.LoadScene( "Main" );
            }
        }

        /// <summary>
        /// Builds, without running it, the coroutine that rebuilds the battle view. allCells are
        /// the model cells used to find the card behind each board piece. activeTraps holds
        /// primary-skill UqIds whose traps are active. The entry lists are the cards sent to the
        /// backstage warm-up for each side.
        /// </summary>
        public static IEnumerator RecoveryView( 
                                      BattleSnapShoot snapshoot , 
                                      CellList allCells , 
                                      List<string> activeTraps , 
                                      CardList entry_player , 
                                      CardList entry_opponent , 
                                      Region region_player , 
                                      Region region_opponent , 
                                      CharaDictionary playersDecks , 
                                      CharaDictionary enemysDecks )
        {
            // The battle id keys every character asset pool created here and retrieved later in
            // RecoveryCharaOnBoard.
            int battleId = snapshoot.GameMaster.Battle.BattleID;

            // リトライ・次の戦闘での復元
            // 盤面復元に必要なデータをオンメモリから持ってくるので

            if ( snapshoot.RecoveryState == RecoveryState.RETRY_RECOVERING ||
                 snapshoot.RecoveryState == RecoveryState.NEXT_BATTLE_RECOVERING )
            {
                // For retry and next-battle recovery, only the atlas pools and backstage pools are
                // rebuilt. Skill icon warm-up, board pieces, particles, cells, clocks, HP bar and
                // status icons are all skipped.
                return Routine2.Serial(
                            // アトラスのプール
                            BattleWarmup.AtlasTask( playersDecks , enemysDecks ),

                            RevoveryView_BackstageWarmUp( battleId , entry_player , entry_opponent , region_player , region_opponent ) );
            }

            // The full recovery order is skill icon warm-up, atlas pools, backstage pools, every
            // occupied board cell, then the overlays. The overlay block is created from a callback
            // through Routine2.Lazy rather than up front.
            return Routine2.Serial(
                       // スキルアイコンのプール作成
                       BattleWarmup.WarmUp( true ) ,

                       // アトラスのプール
                       BattleWarmup.AtlasTask( playersDecks , enemysDecks ) ,

                       RevoveryView_BackstageWarmUp( battleId , entry_player , entry_opponent , region_player , region_opponent ) ,

                       // 盤面駒の復元
                       Routine2.Parallel( GameBoardView.Instance.AllCells
                                                       .Where( cell => cell.HasPiece )
                                                       .Select( cell => Routine2.Lazy( () =>
                                                       {
                                                           var piece = cell.Piece;

                                                           if ( piece == null )
                                                               return Routine2.Empty();

                                                           // Each board piece is matched to the model cell with
                                                           // the same column and row. A piece with no matching
                                                           // cell, or no card in it, yields an empty routine
                                                           // instead of stopping the others.
                                                           var gameCell = allCells.FirstOrDefault( c => c.Col == cell.Col && c.Row == cell.Row );
                                                           if ( gameCell == null )
                                                               return Routine2.Empty();

                                                           var gameCard = gameCell.Card;
                                                           if ( gameCard == null )
                                                               return Routine2.Empty();

                                                           // A piece counts as the player's when its region
                                                           // equals region_player; that flag decides trap
                                                           // display and pool ownership.
                                                           return RecoveryCharaOnBoard( battleId , piece , gameCard , gameCell , activeTraps , ( piece.Region == region_player ) );
                                                       } ) )
                                                       .Cast<IEnumerator>() ) ,

                       Routine2.Lazy(() =>
                       {
                            // Particles come first, then the synchronous cell update, clocks,
                            // HP-bar protections and status icons.
                            return Routine2.Serial(
                                RecoveryBoardParticle(snapshoot),

                                Routine2.Func(() =>{
                                    RecoveryCell(snapshoot);
                                }),

                                RecoveryClockView(snapshoot),

                                // HPバーのプロテクト
                                RecoveryHpBar(snapshoot),

                                RecoveryStatusIcons(snapshoot)
                                );
                       })
            );
        }

        /// <summary>
        /// Creates asset pools for both sides' entry cards, flagging only the player's side as
        /// player cards.
        /// </summary>
        static IEnumerator RevoveryView_BackstageWarmUp( int battleId , CardList entry_player , CardList entry_opponent , Region region_player , Region region_opponent )
        {
            return Routine2.Lazy( () =>
            {
                return Routine2.Parallel(
                            RecoveryBackStage( battleId , entry_player , region_player , true ) ,
                            RecoveryBackStage( battleId , entry_opponent , region_opponent , false )
                );
            } );
        }

        static IEnumerator RecoveryBackStage( int battleId , IEnumerable<ICard> entry , Region region , bool isPlayersCard )
        {
            return
            Routine2.Parallel( entry.Select
            (
                card =>
                    BattleWarmup.CreateCharaAssetPool( battleId , card , region , isPlayersCard , createPiece: true , createAtlas:true , onPieceSet: null )
            ) );
        }

        /// <summary>
        /// Creates the card's asset pool, passing the existing board piece as onPieceSet. It then
        /// retrieves that pool by battle id and card UqId to attach its character to the cell. The
        /// retrieval relies on the pool creation coming first in this serial pair.
        /// </summary>
        static IEnumerator RecoveryCharaOnBoard( int battleId , GamePiece piece , ICard card , ICell cell , IEnumerable<string> activeTraps , bool isPlayersCard )
        {
            return
            Routine2.Serial
            (
                BattleWarmup.CreateCharaAssetPool(battleId, card , piece.Region, isPlayersCard , createPiece: true , createAtlas: true , onPieceSet: piece ) ,

                Routine2.Func(() =>
                {
                    var assetPool = BattleWarmup.RetrieveCharaAssetPool(battleId, card.UqId);

                    var chara = assetPool.Chara;

                    GameBoardView.Instance.AttachChara(cell.Location, chara, SubstanceMode.CAMERAZOOM);

                    piece.transform.localScale = GamePieceBehaviour.PIECE_SCALE;
                    piece.SyncAtlasToThumb();

                    // A card whose primary skill UqId is in activeTraps is shown as an active
                    // trap, and only pieces without an active trap get a character detail.
                    bool isTrapActive = activeTraps.Contains( card.Skill_Primary.UqId );
                    piece.SetTrapStatus( isTrapActive , isPlayersCard );

                    if ( !isTrapActive )
                    {
                        // 表示アニメーションに支障が出るので CSS を作っておく
                        BattlePresentation.CreateCharaDetail( piece , card , card.UqId );
                    }

                    // スキルアイコンを再現
                    piece.RecoverySkillIcon();
                })
            );
        }

        /// <summary>
        /// Returns an empty routine when the particle map is missing or empty. An entry is kept
        /// only when its key contains the UqId of a skill that is neither dead nor prevented. Its
        /// effect is shown only if the target cell already has a character attached.
        /// </summary>
        static IEnumerator RecoveryBoardParticle( BattleSnapShoot snapshoot )
        {
            if ( snapshoot == null )
                return Routine2.Empty();

            if ( snapshoot.Particles == null )
                return Routine2.Empty();

            if ( snapshoot.Particles.Count == 0 )
                return Routine2.Empty();

            return Routine2.Parallel(
                    snapshoot.Particles
                     // スキルが存在しない場合は再生しない
                     .Where( kvp => snapshoot.GameMaster.TStateMachine.AllSkills.Any( skill => kvp.Key.Contains( skill.UqId ) && !skill.IsDead && !skill.IsPrevented ) )
                     .Select( kvp =>
                     {
                         var info = kvp.Value;

                         var cell = GameBoardView.Instance.GetCellByLocation( new Location( info.Col , info.Row ) );

                         if ( cell.Chara != null )
                         {
                             return ParticleManager.Instance.ShowOnBoardFX(
                                                 info.ParticleId ,
                                                 GameBoardView.Instance.GetCellByLocation( new Location( info.Col , info.Row ) ) ,
                                                 Vector3.zero ,
                                                 new Vector3( 1 , 1 , 1 ) ,
                                                 Quaternion.identity , kvp.Key , false );
                         }
                         else
                         {
                             return Routine2.Empty();
                         }
                     } )
            );
        }

        /// <summary>
        /// Copies special-cell state from the model board to the view. Buff cells get their tribe
        /// bonus, and damage, heal and question cells get their special type. Every cell that has a
        /// view gets its owner; cells without a view are skipped.
        /// </summary>
        static void RecoveryCell( BattleSnapShoot snapshoot )
        {
            if ( snapshoot == null )
                return;

            var gm = snapshoot.GameMaster;
            if ( gm == null )
                return;

            var board = gm.Board;
            if ( board == null )
                return;

            var boardView = GameBoardView.Instance;
            board.AllCells.ToList().ForEach( cell =>
            {
                var cv = boardView.GetCellByLocation( cell.Location );
                if ( cv == null )
                    return;

                if ( cell.IsBuffCell )
                {
                    cv.Tribe = cell.TribeBonus;
                }
                else if ( cell.IsDmgCell || cell.IsHealCell || cell.IsQuestionCell )
                {
                    cv.SpecialCellType = cell.SpecialCellType;
                }

                cv.SpecialCellOwner = cell.SpecialCellOwner;
            } );
        }

        /// <summary>
        /// Re-creates clock views from the skills invoked in the state fetched with the "10B" key.
        /// Each effect is read as a Clock, and its target is looked up among all skills. The clock
        /// view is then added with the effect's duration, and all clocks are shown at the end.
        /// </summary>
        static IEnumerator RecoveryClockView( BattleSnapShoot snapshoot )
        {
            if ( snapshoot == null )
                return Routine2.Empty();

            // ローディング中に表示しない
            if ( snapshoot.IsStartupOnMultipleBattleStage )
                return Routine2.Empty();

            // 強化リトライのみの時は表示しない
            if ( snapshoot.IsRetryWithComsumedStartDust )
                return Routine2.Empty();

            var gm = snapshoot.GameMaster;
            if ( gm == null )
                return Routine2.Empty();

            var stm = gm.TStateMachine;
            if ( stm == null )
                return Routine2.Empty();

            var startState = stm.GetState( "10B" );

            startState.InvokingSkills.ForEach( clock =>
            {
                var skillEffect = clock.Effect as Clock;

                var targetSkillDef = skillEffect.Target;

                // UqId and IsPrimary must both match, so a skill with the same UqId but the other
                // primary flag is not picked.
                var targetSkill = stm.AllSkills.FirstOrDefault( s => s.UqId == targetSkillDef.UqId && s.IsPrimary == targetSkillDef.IsPrimary );

                // クロックビュー追加
                BattlePresentation.AddClockView( targetSkill , skillEffect.Duration );
            } );

            return ClockView.ShowAll();
        }

        static IEnumerator RecoveryHpBar( BattleSnapShoot snapshoot )
        {
            if ( snapshoot == null )
                return Routine2.Empty();

            // ローディング中に表示しない
            if ( snapshoot.IsStartupOnMultipleBattleStage )
                return Routine2.Empty();

            // 強化リトライのみの時は表示しない
            if ( snapshoot.IsRetryWithComsumedStartDust )
                return Routine2.Empty();

            // Unlike the other overlays, a null GameMaster is not checked here; it is passed on
            // and handled by the overload.
            var gm = snapshoot.GameMaster;

            return RecoveryHpBar( gm );
        }

        /// <summary>
        /// Public so HP-bar protections can be rebuilt from a GameMaster directly. Only kept
        /// protection skills that are alive and not prevented are shown, excluding
        /// LifeTimeWatcherDef skills and those triggered by a flipped piece. Each one goes to the
        /// player's or the enemy's bar, depending on whether its region is the player's.
        /// </summary>
        public static IEnumerator RecoveryHpBar( GameMaster gm )
        {
            if ( gm == null )
                return Routine2.Empty();

            var stm = gm.TStateMachine;
            if ( stm == null )
                return Routine2.Empty();

            return Routine2.Parallel
            (
                stm.AllSkills.Where( skill => skill.Type == SkillType.PROTECTION &&
                                                      skill.IsKeep &&
                                                      !skill.IsPrevented &&
                                                      !skill.IsDead &&
                                                      !( skill.SkillDef is LifeTimeWatcherDef ) &&
                                                      !skill.SkillDef.IsPieceFlippedTrigger() )
                             .Select( protection =>
                             {
                                 if ( protection.Region == gm.PlayersRegion )
                                 {
                                     return PlayerUI.Instance.Hpbar.AddKeepProtection( protection );
                                 }
                                 else
                                 {
                                     return EnemyUI.Instance.Hpbar.AddKeepProtection( protection );
                                 }
                             } )
            );
        }

        /// <summary>
        /// Adds a status icon for every live, unprevented primary skill that needs one, passing the
        /// player's region to each call.
        /// </summary>
        static IEnumerator RecoveryStatusIcons( BattleSnapShoot snapshoot )
        {
            var gm = snapshoot.GameMaster;

            return Routine2.Parallel(
                 gm.TStateMachine.AllSkills.Where( s => s.NeedIcon && !s.IsDead && !s.IsPrevented && s.IsPrimary )
                               .Select( s => BattlePresentation.AddStatusIcon( s , gm.PlayersRegion , false ) )
            );
        }
    }
}
