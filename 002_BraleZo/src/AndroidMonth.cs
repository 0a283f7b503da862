/*
 * Months numbered from zero, so JANUARY is 0 and DECEMBER 11.
 */
using UnityEngine;
public enum AndroidMonth : int
{
	JANUARY,
	FEBRUARY,
	MARCH,
	APRIL,
	MAY,
	JUNE,
	JULY,
	AUGUST,
	SEPTEMBER,
	OCTOBER,
	NOVEMBER,
	DECEMBER,
}
