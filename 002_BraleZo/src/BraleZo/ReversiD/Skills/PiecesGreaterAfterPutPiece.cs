/*
 * Same comparison as PiecesGreater, but it reads the board's current filled cells instead of the
 * snapshot taken before the piece was put.
 */
using System.Linq;
using BraleZo.ReversiD.Battles.Models;
using BraleZo.ReversiD.Utils;

namespace BraleZo.ReversiD.Skills
{
    /// <summary>
    /// When # of your piece is more than opponent, can be invoked
    /// </summary>
    public class PiecesGreaterAfterPutPiece : DefaultCondition
    {
        public PiecesGreaterAfterPutPiece() : base()
        {
        }

        public override bool CanInvoke(ISkill skill, ModelVisitor mVisitor, RoutingVisitor visitor, bool calledAsGroupElement = false)
        {
            int selfCount = 0;
            int opponentsCount = 0;
            var selfRegion = mVisitor.TurnRegion;
            // The opposite region comes from InvertRegion, and cells whose region is neither of
            // these two count for no side.
            var opponentsRegion = BattleUtils.InvertRegion(mVisitor.TurnRegion);

            mVisitor.Board.FilledCells.ToList().ForEach(cell =>
            {
                if (cell.Region == selfRegion)
                {
                    selfCount++;
                }

                if (cell.Region == opponentsRegion)
                {
                    opponentsCount++;
                }
            });

            // Ties fail, for example 6 against 6. A prevented skill fails regardless of the
            // counts.
            return !skill.IsPrevented && selfCount > opponentsCount;
        }
    }
}
