using UnityEngine;
/// <summary>
/// Values are implicit, so reordering changes which background a stored number selects.
/// </summary>
public enum BackgroundStyle : int
{
	UNKNOWN,
	DEBUG,
	BLACK,
	WHITE,
	PATTERN_BROWN,
	PATTERN_RED,
	GOD,
	DEMON,
	DRAGON,
	EVENT,
	// No style, as BackgroundView.ChangeStyle names it.
	NONE = UNKNOWN,
}
