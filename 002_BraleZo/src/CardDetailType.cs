/*
 * Card detail kinds with no UNKNOWN, so POSSESSION is the default.
 */
using UnityEngine;
public enum CardDetailType : int 
{
	POSSESSION,
	REFERENCE,
	OTHERS,
}
