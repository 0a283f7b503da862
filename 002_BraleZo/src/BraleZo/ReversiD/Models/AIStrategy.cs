/*
 * Board scoring for the AI. Each strategy's Calcuration scores playing a card on a cell at a
 * search depth: odd depths add to the score and even depths subtract. ValuateBestScore sums the
 * scores of every node visited by each leaf's tree, stores the sum in ValScore and returns the
 * leaf with the highest total.
 */
using BraleZo.ReversiD.Common;
using System.Collections.Generic;

namespace BraleZo.ReversiD.Models
{
    internal interface IAIStrategy
    {
        // 局面評価
        float Calcuration(GameBoardModel gameBoard, ICard card, ICell cell, Region region, int depth);
    }

    internal abstract class AIStrategy : IAIStrategy
    {
        /// <summary>
        /// スコアが最も高い葉ノードを返す.
        /// </summary>
        internal static SituationTree ValuateBestScore(List<SituationTree> leaves)
        {
            // Adding the same leaf twice throws; an empty list returns null.
            var dic = new Dictionary<SituationTree, float>();
            foreach (var leaf in leaves)
            {
                dic.Add(leaf, Valuate(leaf));
            }

            SituationTree bestLeaf = null;
            float max = 0f;
            foreach (var pair in dic)
            {
                // The first leaf sets the baseline, so all-negative totals still produce a winner.
                if (bestLeaf == null)
                {
                    bestLeaf = pair.Key;
                    max = pair.Value;
                }
                else
                {
                    if (max < pair.Value)
                    {
                        bestLeaf = pair.Key;
                        max = pair.Value;
                    }
                }
            }

            return bestLeaf;
        }

        internal static float Valuate(SituationTree tree)
        {
            var score = 0f;
            tree.Traverse((t) => { score += t.score; });
            tree.ValScore = score;
            return score;
        }

        public abstract float Calcuration(GameBoardModel gameBoard, ICard card, ICell cell, Region region, int depth);
    }

    /// <summary>
    /// ダメージ計量アルゴリズム
    /// 与えたダメージの総和を計算対象とする.
    /// </summary>
    internal class DamageStrategy : AIStrategy
    {
        internal static readonly float CORNER_BONUS = 5f; // コーナーボーナス

        #region AIStrategy implementation

        // 局面評価

        public override float Calcuration(GameBoardModel gameBoard, ICard card, ICell cell, Region region, int depth)
        {
            var col = cell.Col;
            var row = cell.Row;

            // Example: depth 1 gives +1 and depth 2 gives −1.
            float multi = depth % 2 != 0 ? 1f : -1f;
            float val = 1f * multi;

            if (GameBoardUtils.IsCorner(col, row))
            {
                // Example: a corner at depth 1 scores 5, at depth 3 about 1.67, and at depth 2
                // −2.5.
                val *= CORNER_BONUS * (1f / depth);
            }

            if (GameBoardUtils.IsCornerAround(col, row))
            {
                // Example: next to a corner, depth 1 gives 1 × 0.25 = 0.25 and depth 2 gives −1 ×
                // 2 = −2.
                val *= depth % 2 != 1 ? 2f : 0.25f; // 相手なら相手のコーナーを取らせるためにマイナス評価、自分側だと相手のコーナーをとられてしまうから
            }

            return val;
        }

        #endregion
    }

    /// <summary>
    /// 打ち込み防止アルゴリズム
    /// 対象のセルを打ち込んだ場合、手番が相手に行くと、
    /// 相手の打てるセルの総数を返す.
    /// </summary>
    internal class DeadEndStrategy : AIStrategy
    {
        #region AIStrategy implementation

        // 局面評価

        public override float Calcuration(GameBoardModel gameBoard, ICard card, ICell cell, Region region, int depth)
        {
            var col = cell.Col;
            var row = cell.Row;

            // The piece is placed on the given board first, so the count below reflects the
            // position after this move.
            gameBoard.PutPiece(region, (ImmutableCardModel)card, col, row);

            // Example: at depth 1 with 6 puttable cells the score is −6; even depths always score
            // 0.
            return depth % 2 != 1 ? 0f : -gameBoard.PuttableCells(region).Count;
        }

        #endregion
    }
}
