/*
 * Defines the contract for per-move board evaluation and a shared helper that picks the best
 * search branch. Valuate sums the per-node scores of a tree and stores the total on ValScore.
 * ValuateBestScore applies Valuate to each leaf and returns the leaf with the highest total.
 */
using System.Collections.Generic;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;

namespace BraleZo.ReversiD.Battles.Models {
    /**
     * 盤面評価戦略インタフェース
     */
    internal interface IAIStrategy
    {
        float Calcuration( GameBoardModel gameBoard, ICard card, ICell cell, Region region, int depth );
    }

    /**
     * 盤面評価戦略の基底クラス
     */
    abstract class AIStrategy : IAIStrategy
    {
        public abstract float Calcuration( GameBoardModel gameBoard, ICard card, ICell cell, Region region, int depth );

        // スコアの最も高い枝を取得
        internal static SituationTree ValuateBestScore( List<SituationTree> leaves )
        {
            // Each leaf's total is computed once, and Valuate also stores it on ValScore. The same
            // leaf listed twice makes Dictionary.Add throw ArgumentException.
            Dictionary<SituationTree, float> scores = new Dictionary<SituationTree, float>();
            foreach( SituationTree leaf in leaves )
            {
                scores.Add( leaf, Valuate( leaf ) );
            }

            SituationTree br = null;
            float bscore = 0f;
            foreach( KeyValuePair<SituationTree, float> kv in scores )
            {
                if( br == null )
                {
                    br = kv.Key;
                    bscore = kv.Value;
                }
                else
                {
                    // The comparison is strict, so on a tie the leaf enumerated first is kept. An
                    // empty list returns null.
                    if( bscore < kv.Value )
                    {
                        br = kv.Key;
                        bscore = kv.Value;
                    }
                }
            }
            return br;
        }

        // 枝の評価を評価
        internal static float Valuate( SituationTree tree )
        {
            float score = 0f;
            // Adds the score of each node that Traverse passes to the callback. A single node
            // scoring 3 with two children scoring -1 and 2 totals 4.
            tree.Traverse( ( SituationTree t ) => {
                score += t.score;
            } );
            tree.ValScore = score;
            return score;
        }
    }
}
