/*
 * The two graphics of a clock or bomb view; CLOCK is the zero default.
 */
namespace BraleZo.ReversiD.Battles.Views {
	public enum ClockBombViewGraphic {
		CLOCK,
		FIRE,
	}
}
