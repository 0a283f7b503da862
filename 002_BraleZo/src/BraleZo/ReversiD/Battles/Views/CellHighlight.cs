/*
 * Cell highlight modes, either flat or blinking blue, orange or red; UNKNOWN is zero.
 */
namespace BraleZo.ReversiD.Battles.Views {
	public enum CellHighlight {
		UNKNOWN,
		FLAT,
		BLINK_BLUE,
		BLINK_ORANGE,
		BLINK_RED,
	}
}
