/*
 * A condition check for a skill given model and routing visitors; calledAsGroupElement is false
 * when omitted.
 */
namespace BraleZo.ReversiD.Skills
{
	public interface ISkillCondition
	{
		bool CanInvoke(ISkill skill, Battles.Models.ModelVisitor mVisitor, RoutingVisitor visitor, bool calledAsGroupElement = false );
	}
}
