/*
 * Battle event area kinds, UNKNOWN at 0 through BWMATCH at 3.
 */
using UnityEngine;
public enum BattleEventAreaType : int
{
	UNKNOWN,
	COLOSSEUM,
	CUP,
	BWMATCH,
}
