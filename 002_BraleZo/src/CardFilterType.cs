/*
 * Card filter kinds; UNKNOWN is 0, ALL 1, POWERUP_CARDTYPE 5.
 */
using UnityEngine;
public enum CardFilterType
{
	UNKNOWN,
	ALL,
	SAME_SKILL,
	SAME_COMBO_SKILL,
	SAME_TRIBE_FAIRY,
	POWERUP_CARDTYPE,
};
