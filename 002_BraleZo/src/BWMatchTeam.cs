using UnityEngine;
/// <summary>
/// UNKNOWN is 0, so an unset team reads as neither side.
/// </summary>
public enum BWMatchTeam : int
{
	UNKNOWN,
	B,
	W,
	// The teams' full names.
	WHITE = W,
	BLACK = B,
}
