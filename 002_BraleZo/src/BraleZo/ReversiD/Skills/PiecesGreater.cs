/*
 * Condition that compares piece counts taken from the board as it was before the current piece was
 * put. It counts cells in the turn region against cells in the opposite region.
 */
using System.Linq;

using BraleZo.ReversiD.Battles.Models;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Utils;

namespace BraleZo.ReversiD.Skills
{
	/// <summary>
	/// When # of your piece is greater than that of opponent, can be invoked
	/// </summary>
	public class PiecesGreater : DefaultCondition
    {
		public PiecesGreater():base()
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
                    if(cell.Region == selfRegion)
                    {
                        selfCount++;
                    }
                    
                    if(cell.Region == opponentsRegion)
                    {
                        opponentsCount++;
                    }
                });

            // The comparison is strictly greater, so 5 against 5 fails. A prevented skill fails
            // whatever the counts, and cells in neither region count for no side.
            return !skill.IsPrevented && selfCount > opponentsCount;
        }
	}
}
