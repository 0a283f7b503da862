/*
 * Picks the computer side's move and delivers it through a callback as an IPlaceCommand.
 * First-play and how-to-battle modes take a scripted move from BattleScenario and fall back to the
 * search if that throws. Every other case goes to the search: a Worker gets a cloned game master
 * and runs on the thread pool. It writes its result into a PlaceRsvCommand that it shares with a
 * coroutine. The coroutine checks the worker's completion flag once per frame and then passes that
 * same command object to the callback.
 */
using BraleZo.ReversiD.Battles.Models;
using BraleZo.ReversiD.Skills;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace BraleZo.ReversiD.AI
{
    public static class GameAI
    {
        #region method
        public static void PutPiece( GameMaster gameMaster, Action<IPlaceCommand> callback ) {
            if ( Common.ApplicationSettings.IsGameModeFirstPlay || Common.ApplicationSettings.IsGameModeHowToBattle ) {
                // First-play mode is scripted on every turn, but how-to-battle mode is scripted
                // only while TurnCount is below 6; at turn 6 it goes to the search.
                if ( Common.ApplicationSettings.IsGameModeFirstPlay || gameMaster.TurnCount < 6 ) {
                    try {
                        PutPieceByScenario( gameMaster, callback );
                    }
                    catch ( Exception e ) {
                        UnityEngine.Debug.LogError( e );
                        PutPieceByAI( gameMaster, callback );
                    }
                }
                else {
                    PutPieceByAI( gameMaster, callback );
                }
            }
            else {
                PutPieceByAI( gameMaster, callback );
            }
        }

        static void PutPieceByAI( GameMaster gameMaster, Action<IPlaceCommand> callback ) {
            var currentRegion = gameMaster.CurrentRegion;
            var cmd = new PlaceRsvCommand();
            // The worker reads from gameMaster.Clone() rather than the live instance, and cmd is
            // the one object both the worker and WaitWorker hold.
            var worker = new Worker( gameMaster.Clone(), currentRegion, cmd );
            // The search runs on a pool thread, while the callback is invoked later from the
            // coroutine instead of from that thread.
            ThreadPool.QueueUserWorkItem( _ => worker.DoWork() );
            UnityUtils.StartCoroutine( WaitWorker( worker, null, cmd, callback ) );
        }

        static void PutPieceByScenario( GameMaster gameMaster, Action<IPlaceCommand> callback ) {
            // With no callback the scripted path only logs and returns, so no command is
            // delivered.
            if ( callback == null ) {
                UnityEngine.Debug.LogError( "has no callback" );
                return;
            }

            var cmd = BattleScenario.GetScenario( gameMaster );
            callback( cmd );
        }

        static IEnumerator WaitWorker( Worker worker, Thread workerThread, IPlaceCommand cmd, Action<IPlaceCommand> callback ) {
            // Spins one frame at a time. If DoWork throws, it still sets IsComp, so the loop ends
            // and the callback fires.
            while ( !worker.IsComp ) {
                yield return null;
            }
            callback( cmd );
        }
        #endregion
    }

    public class Worker
    {
        /// <summary>
        /// The pool thread sets this and the coroutine loop reads it; volatile makes the write
        /// visible to that loop.
        /// </summary>
        public volatile bool IsComp = false;
        readonly GameMaster gm;
        readonly PlaceRsvCommand placeCmd;
        readonly Common.Region currentRegion;

        public Worker( GameMaster gameMaster, Common.Region region, PlaceRsvCommand cmd ) {
            gm = gameMaster;
            placeCmd = cmd;
            currentRegion = region;
        }

        public void DoWork() {
            try {
                // カード選び
                var deck = currentRegion == gm.PlayersRegion ? gm.PlayersDeck : gm.OpponentsDeck;
                Models.ICard selectedCard;
                // A locked back stage must hold exactly one entry for Single() to succeed;
                // otherwise it throws, the outer catch sets IsComp, and the command is left
                // without a placement.
                if ( deck.BackStage.IsLocked ) {
                    // スキルロック中
                    selectedCard = deck.BackStage.Entries.Single();
                }
                else {
                    // 生成スキルでlocationがあるか確認　テスト中
                    if (gm.TStateMachine.GetState("3D").CreatingSkill != null) {
                        gm.TStateMachine.GetState("3D").CreatingSkill.Where( skill => skill.HasLocation ).ToList().ForEach( skill => {
                            UnityEngine.Debug.LogError( $"[AI]  {skill.UqId} {skill.Location}" );
                        } );
                    }

                    // 各カードの置き手からどういう結果になるか判定して最大のスコアを求める
                    var scores = deck.BackStage.AllEntries.Select( card => {
                        // Each card is scored by running a cloned state machine over a span that
                        // depends on whether its primary skill is an aura.
                        var def = card.Skill_Primary;
                        var isAura = def.IsAura;
                        var from = isAura ? "START" : "3A";
                        var to = isAura ? "2K" : "END";
                        var opponent = deck == gm.OpponentsDeck ? gm.PlayersDeck : gm.OpponentsDeck;
                        var visitor = new ModelVisitor( currentRegion,
                            card,
                            deck, opponent, gm.Board, gm.Battle, gm.PlayersRegion, gm.OpponentsRegion,
                            new FlipLineList(), gm.TurnCount, gm.PenetrateRegistory, gm.ConfusionRegistry,
                            gm.ChargedValueRegistry, gm.ProtectionCounter, gm.BattleKPI, null,
                            null, new CurseExtractor( gm.TStateMachine, deck, opponent ) );
                        visitor.SetIsSimulation( true );

                        // Each card gets its own cloned machine, and the matching creating skill
                        // in that clone, found by UqId, gets location (0, 0); if none matches, the
                        // traversal runs without it.
                        var clonedStateMachine = gm.TStateMachine.Clone();
                        var clonedSkill = clonedStateMachine.GetState( "3D" ).CreatingSkill.FirstOrDefault( d => d.UqId == def.UqId );
                        if ( clonedSkill != null ) { clonedSkill.SetLocation( new Common.Location( 0, 0 ) ); }
                        RoutingVisitor rvisitor = null;
                        try {
                            // とりあえず手札選択時までのバフは適用
                            BuffRegistry.SnapShot();
                            try {
                                rvisitor = clonedStateMachine.Traverse( visitor, null, from, to, true );
                            }
                            finally {
                                BuffRegistry.RevertToSnapShot();
                            }
                        }
                        catch ( Exception e ) {
                            UnityEngine.Debug.LogError( $"AIでエラー発生:\n{e}" );
                            // A failed traversal only scores that card as 0, so the other cards
                            // still compete.
                            return 0;
                        }
                        var cardId = def.UqId;
                        var score = EntryScorer.Score( cardId, rvisitor );
                        return score;
                    } ).ToList();
                    // Select keeps entry order, so the index maps back to AllEntries, and IndexOf
                    // takes the first top score: scores [3, 7, 7] pick index 1. An empty back
                    // stage makes Max throw, which ends in the outer catch.
                    var max = scores.Max();
                    var selectedIndex = scores.IndexOf( max );
                    selectedCard = deck.BackStage.AllEntries[selectedIndex];
                }

                // 確実おかれる場所
                var candidates = gm.Board.PuttableCells( currentRegion );

                // The float casts keep the ratio fractional. At 9 of 100 HP the ratio is 0.09, so
                // the side counts as in danger, whereas integer division would give 0.
                var isDangerous = 0.1f >= (float)deck.CurrentHP / (float)deck.TotalHP;
                // Drops DMG_B cells owned by BOTH or by this side.
                var candidates_safe = candidates.Where( cell => !( cell.SpecialCellType == Common.SpecialCellType.DMG_B && ( cell.SpecialCellOwner == Common.Region.BOTH || cell.SpecialCellOwner == currentRegion ) ) ).ToList();
                // The safe list is used only when it is non-empty; otherwise every puttable cell
                // stays a candidate.
                var useSafeCells = isDangerous && candidates_safe.Count > 0;

                var placeCells = useSafeCells ? candidates_safe : candidates;
                var keepCorners = placeCells.Where( cell => cell.IsCorner ).ToList();
                // A primary skill marked Keep narrows the choice to corner cells when at least one
                // corner remains after the danger filter.
                var useKeepCell = selectedCard.Skill_Primary.Keep && keepCorners.Count > 0;
                var keepCandidates = useKeepCell ? keepCorners : placeCells;

                var random = new System.Random();
                // With no puttable cells the list is empty and indexing throws, so the command
                // gets no placement.
                var index = random.Next( keepCandidates.Count );

                var cell = keepCandidates[index];

                placeCmd.Place( cell.Col, cell.Row, selectedCard.UqId );
                // IsComp is set on success here and in the catch below, so WaitWorker always stops
                // waiting.
                IsComp = true;
            }
            catch ( System.Exception e ) {
                UnityEngine.Debug.LogError( e );
                IsComp = true;
            }
        }
    }
}
