/*
 * Battle UI reactions covering damage levels, effects, HP thresholds and character motions; NONE
 * is zero.
 */
namespace BraleZo.ReversiD.Common {
	public enum BattleUIAction {
		NONE,
		DAMAGE_WEAK,
		DAMAGE_NORMAL,
		DAMAGE_HEAVY,
		EFFECT_DECREASE,
		EFFECT_INCREASE,
		EFFECT_RECOVERY,
		EFFECT_POISON,
		HP50,
		HP25,
		WIN,
		DIE,
		TALK,
		DOWN,
		SHOCKED,
		NOD,
		WAGGLE,
		RECOVERY
	}
}
