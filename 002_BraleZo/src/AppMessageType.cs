/*
 * Message categories, numbered from UNKNOWN at 0 to FRIEND_REQUEST at 6.
 */
using UnityEngine;
public enum AppMessageType : int
{
	UNKNOWN,
	OPERATOR_ALL,
	OPERATOR_INDIVIDUAL,
	INFO_INVITE,
	OTHERS,
	INFO_HELPER,
	FRIEND_REQUEST,
}
