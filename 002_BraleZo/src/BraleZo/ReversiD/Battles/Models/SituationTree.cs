/*
 * Builds a search tree of simulated placements in which each node holds its own board clone, deck
 * clones and remaining entry lists. Create resets the shared static state (turn, template decks,
 * node registry) before making the root, because every node's constructor reads it. Build
 * alternates sides by depth: even depths place the opponent's entries and odd depths the player's.
 * It creates one child per puttable cell and per remaining entry, and each child is scored by the
 * strategy at placement. Expansion stops at buildDepth or when the battle result says the game is
 * over. Every node is registered in allNodes so it can be found again by its path string.
 */
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Skills;
using System;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;

namespace BraleZo.ReversiD.Battles.Models
{
    class SituationTree
    {
        /// <summary>
        /// Every constructed node is appended here; Create replaces the list, so only the latest
        /// tree is searchable.
        /// </summary>
        internal static List<SituationTree> allNodes = new List<SituationTree>();

        internal SituationTree parent;
        internal List<SituationTree> children = new List<SituationTree>();

        GameBoardModel gameBoard;
        internal ICard placed;

        int id;
        internal int Depth = 0;
        int buildDepth;
        internal float score; // カードを置いたタイミングで決まるScore
        internal float ValScore; // フィニッシュタイミング時にバトル勝敗が決まるタイミングでの決まるScore
        List<ICard> entries_opponent;
        List<ICard> entries_player;
        MutableDeckModel opponent;
        MutableDeckModel player;
        IAIStrategy strategy;
        BattleEndReason debug_inttertpt_reason;
        /// <summary>
        /// The template decks are set by Create, and each node clones them rather than its parent's
        /// decks.
        /// </summary>
        static MutableDeckModel temp_playerDeck;
        static MutableDeckModel temp_opponentDeck;
        static int turn;

        /// <summary>
        /// Captured in the placing Build before scoring and written back in Build(gm) before
        /// expansion.
        /// </summary>
        int temp_playersHP, temp_opponentsHP;

        SituationTree( GameBoardModel gameBoard, List<ICard> entries_opponent, List<ICard> entries_player, IAIStrategy strategy, int buildDepth ) {
            // The entry lists are copied so a child's Remove does not touch its parent's lists,
            // including the one the parent is iterating.
            this.gameBoard = gameBoard.Clone();
            this.entries_opponent = new List<ICard>( entries_opponent );
            this.entries_player = new List<ICard>( entries_player );
            opponent = temp_opponentDeck.Clone();
            player = temp_playerDeck.Clone();
            this.strategy = strategy;
            this.buildDepth = buildDepth;
            allNodes.Add( this );
        }

        internal static SituationTree Create( GameMaster gameMaster, List<ICard> entries_opponent, List<ICard> entries_player, MutableDeckModel opponent, MutableDeckModel player, IAIStrategy strategy, int buildDepth ) {
            turn = gameMaster.TurnCount;
            allNodes = new List<SituationTree>();
            temp_playerDeck = player;
            temp_opponentDeck = opponent;

            var tree = new SituationTree( gameMaster.Board, entries_opponent, entries_player, strategy, buildDepth );
            tree.Build( gameMaster );
            return tree;
        }

        internal static SituationTree GetTreeByID( string depth_id ) {
            SituationTree tree = null;
            foreach ( var node in allNodes ) {
                // This is a linear scan that returns the first node whose path matches, such as
                // "0-3" for the root's child with id 3, or null.
                if ( node.GetPathString() == depth_id ) {
                    tree = node;
                    break;
                }
            }

            return tree;
        }

        public override string ToString() {
            return $"SituationTree[{GetPathString()}] {score}/{ValScore} {debug_inttertpt_reason}\n({Col},{Row}) {(placed != null ? ((ImmutableCardModel)placed).ToDebugString() : string.Empty)}\n{gameBoard}";
        }

        internal int Col { get; private set; }

        internal int Row { get; private set; }

        /// <summary>
        /// All recursive calls fill the same list, which collects only childless nodes.
        /// </summary>
        internal List<SituationTree> GetAllLeaves( List<SituationTree> leaves = null ) {
            if ( leaves == null ) { leaves = new List<SituationTree>(); }

            if ( children.Count == 0 ) {
                leaves.Add( this );
            }
            else {
                foreach ( var child in children ) {
                    child.GetAllLeaves( leaves );
                }
            }
            return leaves;
        }

        /// <summary>
        /// This walks upward, visiting this node first and then each ancestor up to the root.
        /// </summary>
        internal void Traverse( Action<SituationTree> visitor ) {
            visitor( this );
            if ( parent != null ) { parent.Traverse( visitor ); }
        }

        void Build( GameMaster gm ) {
            var isFinished = gm.Battle.UpdateBattleResult( gameBoard, player, opponent, turn, gm.BattleEnv.Waves, true );


            // The root is never treated as terminal. Below it, a LOSE multiplies the placement
            // score by 1000000 (2 becomes 2000000) and a WIN by 0.001 (2 becomes 0.002); any
            // finished result stops expansion.
            if ( Depth > 0 && isFinished ) {
                if ( gm.Battle.Result == BattleResult.LOSE ) {
                    debug_inttertpt_reason = gm.Battle.Reason;
                    score *= 1000000;
                }
                else if ( gm.Battle.Result == BattleResult.WIN ) {
                    debug_inttertpt_reason = gm.Battle.Reason;
                    score *= 0.001f;
                }
                return;
            }

            if ( Depth >= buildDepth ) { return; }

            player.CurrentHP = temp_playersHP;
            opponent.CurrentHP = temp_opponentsHP;

            // The root (depth 0) expands with the opponent's region and entries, its children with
            // the player's, and so on.
            var region = GetRegionByDepth( Depth );
            var cells = gameBoard.PuttableCells( region );
            var entries = GetEntriesByDepth( Depth );
            // Ids count across all cell and entry pairs of one parent, so siblings get distinct
            // ids 1, 2, 3, and so on.
            var _pieceId = 0;

            // スタックオーバーフロー対策
            long _nowTicks = DateTime.Now.Ticks;

            foreach ( var cell in cells ) {
                foreach ( var piece in entries ) {
                    var child = new SituationTree( gameBoard, entries_opponent, entries_player, strategy, buildDepth ) {
                        parent = this,
                        Depth = Depth + 1,
                        id = ++_pieceId
                    };
                    child.Build( gm, region, cell, piece );
                    children.Add( child );

                    // 0.01秒ぐらい経ったタイミングでスレッドを止める
                    if ( DateTime.Now.Ticks - _nowTicks > 100000 ) {
                        Thread.Sleep( 10 );
                        _nowTicks = DateTime.Now.Ticks;
                    }
                }
            }
        }

        void Build( GameMaster gm, Common.Region region, ICell cell, ICard piece ) {
            if ( gameBoard == null ) { return; }

            placed = piece;
            Col = cell.Col;
            Row = cell.Row;

            temp_playersHP = player.CurrentHP;
            temp_opponentsHP = opponent.CurrentHP;
            // Depth here is already the child's depth, which is one more than the parent's.
            score = strategy.Calcuration( gameBoard, piece, cell, region, Depth );
            // This selects the list of the side that moved (the parent's depth) and removes the
            // placed entry from this node's own copy.
            var entries = GetEntriesByDepth( Depth - 1 );
            entries.Remove( piece );
            Build( gm );
        }

        Common.Region GetRegionByDepth( int depth ) {
            return depth % 2 != 0 ? player.Region : opponent.Region;
        }

        List<ICard> GetEntriesByDepth( int depth ) {
            return depth % 2 != 0 ? entries_player : entries_opponent;
        }

        internal string GetPathString() {
            // Builds the path by prepending each ancestor's id, with the root at id 0, giving
            // strings such as "0-2-5".
            var path = id.ToString();
            var current = this;
            while ( current.parent != null ) {
                path = $"{current.parent.id}-{path}";
                current = current.parent;
            }
            return path;
        }
    }
}
