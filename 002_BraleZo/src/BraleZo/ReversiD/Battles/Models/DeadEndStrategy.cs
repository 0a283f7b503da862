/*
 * Scores a move by how few cells the region has left to play after making it. The move is applied
 * to the given board, so callers must pass a board they are willing to have changed.
 */
using System;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;

namespace BraleZo.ReversiD.Battles.Models {

    /**
     * 盤面評価戦略
     * 打てる場所を減らす優先度
     */
    internal class DeadEndStrategy : AIStrategy
    {
        public DeadEndStrategy()
        {
        }

        public override float Calcuration( GameBoardModel gameBoard, ICard card, ICell cell, Region region, int depth )
        {
            int col = cell.Col;
            int row = cell.Row;

            // Places the piece on the passed board itself. The card must be an ImmutableCardModel,
            // otherwise the cast throws InvalidCastException.
            gameBoard.PutPiece( region, (ImmutableCardModel)card, col, row );

            // Odd depths return minus the number of cells the region can still play, so 4 open
            // cells give -4. Even depths return 0, but the piece has still been placed.
            return depth % 2 != 1 ? 0f : (float)(-gameBoard.PuttableCells( region ).Count);
        }
    }
}
