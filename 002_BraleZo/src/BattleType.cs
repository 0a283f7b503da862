/*
 * Battle kinds in declared order: UNKNOWN 0, QUEST 1, PVP 2.
 */
using UnityEngine;
public enum BattleType : int
{
	UNKNOWN,
	QUEST,
	PVP,
}
