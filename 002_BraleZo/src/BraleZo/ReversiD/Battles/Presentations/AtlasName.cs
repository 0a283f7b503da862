/*
 * CHARA, EFFECT_BASE and LIVES_COST alias ATLAS_1 to ATLAS_3, so MESSAGE follows LIVES_COST and
 * takes the value 4.
 */
namespace BraleZo.ReversiD.Battles.Presentations {
	public enum AtlasName {
		UNKNOWN,
		ATLAS_1,
		ATLAS_2,
		ATLAS_3,
		CHARA = ATLAS_1,
		EFFECT_BASE = ATLAS_2,
		LIVES_COST = ATLAS_3,
		MESSAGE,
	}
}
