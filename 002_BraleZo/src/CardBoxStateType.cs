/*
 * Card box states, UNKNOWN at 0 through EVOLUTION_NEED_ITEM at 4.
 */
using UnityEngine;
public enum CardBoxStateType : int
{
	UNKNOWN,
	NORMAL,
	REINFORCE,
	SAME_SKILL,
	EVOLUTION_NEED_ITEM,
}
