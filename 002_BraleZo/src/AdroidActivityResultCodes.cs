/*
 * Android activity result codes: OK is -1, CANCELED 0, FIRST_USER 1.
 */
using UnityEngine;
public enum AdroidActivityResultCodes : int
{
	RESULT_OK = -1,
	RESULT_CANCELED = 0,
	RESULT_FIRST_USER = 1,
}
