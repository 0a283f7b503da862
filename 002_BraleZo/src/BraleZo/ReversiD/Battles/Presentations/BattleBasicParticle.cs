/*
 * Basic battle particle kinds, numbered 0 for DMG up to 6 for HPBAR_HEAL.
 */
namespace BraleZo.ReversiD.Battles.Presentations {
	public enum BattleBasicParticle {
		DMG,
		STAR,
		STAR2,
		FIREBALL_SUB,
		SMOKE,
		HPBAR_POISON,
		HPBAR_HEAL,
	}
}
