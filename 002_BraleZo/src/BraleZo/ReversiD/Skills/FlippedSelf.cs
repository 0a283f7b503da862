/*
 * Condition that passes only when the skill has a location and that location is among the cells
 * the routing visitor recorded as flipped.
 */
using System.Linq;

using BraleZo.ReversiD.Battles.Models;

namespace BraleZo.ReversiD.Skills
{
	public class FlippedSelf : DefaultCondition
	{
		public FlippedSelf ():base()
		{}

		public override  bool CanInvoke (ISkill skill, ModelVisitor mVisitor, RoutingVisitor visitor, bool calledAsGroupElement = false)
        {
            return skill.HasLocation &&
                visitor.Flipped.Any(cell => skill.Location.Equals(cell.Location));
		}
	}
}
