/*
 * Rebuilds a skill with the same definition, conditions and method, but with its effect swapped
 * for a logging variant.
 */
using BraleZo.ReversiD.Skills;

public static class LoggableSkill
{
	public static ISkill GetLoggableSkill(ISkill skill)
	{
		return new Skill(skill.SkillDef, skill.Condition_Start, skill.Condition, LoggableSkillEffect.GetLoggableSkillEffect(skill.Effect), skill.Method);
	}
}
