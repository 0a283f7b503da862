/*
 * Battle flags in declared order: UNKNOWN 0, NEW 1, CLEARED 2.
 */
using UnityEngine;
public enum BattleFlag : int
{
	UNKNOWN,
	NEW,
	CLEARED,
}
