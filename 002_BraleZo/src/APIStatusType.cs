/*
 * Status kinds for API responses, with UNKNOWN as the zero default.
 */
using UnityEngine;
public enum APIStatusType : int
{
	UNKNOWN,
	NORMAL,
	SYSTEM,
}
