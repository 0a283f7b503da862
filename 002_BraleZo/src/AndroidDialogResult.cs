/*
 * Dialog outcomes; YES is 0, so an unset result reads as YES.
 */
using UnityEngine;
public enum AndroidDialogResult
{
	YES,
	NO,
	RATED,
	REMIND,
	DECLINED,
	CLOSED,
};
