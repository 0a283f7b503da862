/*
 * Battle reward kinds, numbered from UNKNOWN at 0 to EVOITEM 3.
 */
using UnityEngine;
public enum BattleReward : int
{
	UNKNOWN,
	GOLD,
	CARD,
	EVOITEM,
}
