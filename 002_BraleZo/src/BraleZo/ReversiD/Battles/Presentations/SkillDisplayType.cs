/*
 * Ways a skill's effect is displayed; damage and heal each have self, enemy, both and flip forms,
 * which are followed by the other kinds.
 */
namespace BraleZo.ReversiD.Battles.Presentations {
	public enum SkillDisplayType {
		DMG_COUNT_SELF,
		DMG_COUNT_ENEMY,
		DMG_COUNT_BOTH,
		DMG_FLIP,
		HEAL_COUNT_SELF,
		HEAL_COUNT_ENEMY,
		HEAL_COUNT_BOTH,
		HEAL_FLIP,
		PROTECTION_PIECE,
		DRAIN,
		NO_VALUE,
		SINGLE,
		BACKSTAGE,
		BACKSTAGE_NO_VALUE,
		COUNTER_ATK,
		COUNTER_SKILLDMG,
		NO_SKILL,
		UNKNOWN
	}
}
