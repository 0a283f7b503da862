/*
 * Reasons evolving is blocked; OK is 0 and so the default.
 */
using UnityEngine;
public enum EvolveDisableReason : int
{
	OK,
	MAX_LEVEL_AND_SHORT_NEED_ITEMS,
	MAX_LEVEL,
	SHORT_NEED_ITEMS,
	SELECT_NEED_ITEMS,
}
