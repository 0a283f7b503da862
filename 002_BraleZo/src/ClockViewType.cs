/*
 * Clock view kinds in order: UNKNOWN 0, LIFETIME 1, CLOCK_BOMB 2.
 */
using UnityEngine;
public enum ClockViewType : int
{
	UNKNOWN,
	LIFETIME,
	CLOCK_BOMB,
}
