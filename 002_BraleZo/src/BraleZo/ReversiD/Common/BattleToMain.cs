namespace BraleZo.ReversiD.Common {
	/// <summary>
	/// UNKNOWN is 0 and PVP_BWMATCH is last at 8.
	/// </summary>
	public enum BattleToMain {
		UNKNOWN,
		QUEST,
		VS_CPU_EVENT,
		CLASS_MATCH,
		BATTLE_TOP,
		PVP_COLOSSEUM,
		PVP_CUP,
		PRACTICE_TOP,
		PVP_BWMATCH,
		// Where a battle returns to, as the battle helper names it: an event, the battle map.
		EVENT = VS_CPU_EVENT,
		BATTLE_MAP = QUEST,
	}
}
