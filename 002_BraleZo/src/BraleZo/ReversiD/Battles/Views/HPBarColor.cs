/*
 * HP bar colors, with UNKNOWN at zero ahead of the five named colors.
 */
namespace BraleZo.ReversiD.Battles.Views {
	public enum HPBarColor {
		UNKNOWN,
		YELLOW,
		ORANGE,
		RED,
		PINK,
		GREEN,
	}
}
