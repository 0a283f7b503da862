/*
 * Scores a candidate move at a given search depth, as one point of damage whose sign alternates
 * with depth. Even depths count -1 and odd depths +1. Corners are scaled up and shrink with depth,
 * and cells around corners are doubled on even depths and quartered on odd ones.
 */
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;

namespace BraleZo.ReversiD.Battles.Models {
    /**
     * 盤面評価戦略
     * ダメージ量による盤面評価
     */
    internal class DamageStrategy : AIStrategy
    {
        // 角加点
        internal static readonly float CORNER_BONUS = 5f;

        public DamageStrategy()
        {
        }

        public override float Calcuration( GameBoardModel gameBoard, ICard card, ICell cell, Region region, int depth )
        {
            int col = cell.Col;
            int row = cell.Row;
            // Depth parity picks the sign: depth 1 gives +1 and depth 2 gives -1.
            float point = depth % 2 == 0 ? -1f : 1f;
            // 1ダメージ
            float score = 1f * point;

            // 角加点
            if ( GameBoardUtils.IsCorner( col, row ) )
            {
                // At depth 1 a corner scores 5. At depth 2 it scores -1*5*0.5 = -2.5.
                score *= CORNER_BONUS * (1f / (float)depth);
            }

            // 角周り
            if ( GameBoardUtils.IsCornerAround( col, row ) )
            {
                // Even depths double the score, so -1 becomes -2. Odd depths quarter it, so +1
                // becomes 0.25.
                score *= depth % 2 != 1 ? 2f : 0.25f;

            }

            return score;
        }
    }
}
