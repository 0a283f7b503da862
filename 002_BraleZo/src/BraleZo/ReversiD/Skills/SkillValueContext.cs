/*
 * What a skill value is computed for: attack, damage or heal.
 */
namespace BraleZo.ReversiD.Skills
{
	public enum SkillValueContext
	{
		ATK,
		DMG,
		HEAL,
	}
}
