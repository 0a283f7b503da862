/*
 * Battle schedule phases in order, PREPARATION at 1 to RESULT at 5.
 */
using UnityEngine;
public enum BattleScheduleTerm : int
{
	UNKNOWN,
	PREPARATION,
	BATTLE,
	TRUCE,
	TOTALIZATION,
	RESULT,
}
