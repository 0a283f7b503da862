using System.Linq;

using BraleZo.ReversiD.Battles.Models;
using BraleZo.ReversiD.Skills.Effects;

namespace BraleZo.ReversiD.Skills
{
    public class HasAnyEmptyCells : DefaultCondition
    {
        /// <summary>
		/// Initializes a new instance of the <see cref="BraleZo.ReversiD.Skills.HasAnyEmptyCells"/> class.
		/// </summary>
		public HasAnyEmptyCells() : base()
        {
		}

		/// <summary>
		/// Evaluate "is cell available to set piece on it."
		/// </summary>
		/// <returns><c>true</c>, if any empty cells is available to set casted piece, <c>false</c> otherwise.</returns>
		public override bool CanInvoke (ISkill skill, ModelVisitor mVisitor, RoutingVisitor visitor, bool calledAsGroupElement = false)
		{
            // Only CellModifier effects define the target cells; any other effect makes this
            // condition false.
            CellModifier cm = skill.Effect as CellModifier;
            if (cm == null) return false;

            var filters = cm.Filters;
            if (filters == null) return false;

            var center = skill.Location;
            // Applies the pre-filter first, then each filter in order on the previous result,
            // centred on the skill's location.
            var filterd = cm.PreFilter(mVisitor.Board.AllCells, skill.Region);
            filters.ForEach(filter =>
                {
                    filterd = filter.Filter(filterd, center, skill.Region);
                }
            );

            // True when at least one cell survives every filter.
            var count = filterd.Count();
            return count > 0;
		}
	}
}
