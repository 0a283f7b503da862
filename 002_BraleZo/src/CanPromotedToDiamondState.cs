/*
 * Diamond promotion check states, UNKNOWN at 0 through POSSIBLE at 4.
 */
using UnityEngine;
public enum CanPromotedToDiamondState : int
{
	UNKNOWN,
	OUT_OF_CLASS,
	SHORT_EMBLEM,
	IMPOSSIBLE,
	POSSIBLE,
}
