/*
 * Checkable control kinds in order: UNKNOWN 0, RADIO 1, CHECKBOX 2.
 */
using UnityEngine;
public enum CheckableType
{
	UNKNOWN,
	RADIO,
	CHECKBOX
};
