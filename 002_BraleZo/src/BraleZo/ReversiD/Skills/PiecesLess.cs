/*
 * Mirror of PiecesGreater: it uses the board snapshot from before the piece was put and passes
 * only when the turn player's cells are strictly fewer than the opposite region's.
 */
using System.Linq;

using BraleZo.ReversiD.Battles.Models;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Utils;

namespace BraleZo.ReversiD.Skills
{
	/// <summary>
	/// When # of your piece is less than that of opponent, can be invoked
	/// </summary>
	public class PiecesLess : DefaultCondition
    {
		public PiecesLess():base()
		{
        }

		public override bool CanInvoke (ISkill skill, ModelVisitor mVisitor, RoutingVisitor visitor, bool calledAsGroupElement = false)
        {
            int selfCount = 0;
            int opponentsCount = 0;
            var selfRegion = mVisitor.TurnRegion;
            var opponentsRegion = BattleUtils.InvertRegion(mVisitor.TurnRegion);

            mVisitor.FilledCell_BeforePutPiece.ToList().ForEach(cell =>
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

            // Example: 3 own cells against 4 opposing ones passes, while 4 against 4 fails. A
            // prevented skill always fails.
            return !skill.IsPrevented && selfCount < opponentsCount;
        }
	}
}
