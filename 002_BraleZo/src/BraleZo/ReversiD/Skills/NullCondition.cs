/*
 * Defines a condition that never lets a skill invoke, whatever the turn or region.
 */
using BraleZo.ReversiD.Battles.Models;

namespace BraleZo.ReversiD.Skills
{
    public class NullCondition : ISkillCondition
    {
        public NullCondition() { }

        public bool CanInvoke(ISkill skill, ModelVisitor mVisitor, RoutingVisitor visitor, bool calledAsGroupElement = false)
        {
            return false;
        }

        public override int GetHashCode()
        {
            return this.GetType().FullName.GetHashCode();
        }

        /// <summary>
        /// Any NullCondition, subclasses included, compares equal, because the check uses a cast
        /// instead of an exact type comparison.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            var d = obj as NullCondition;
            if (d == null)
            {
                return false;
            }
            return true;
        }

    }
}
