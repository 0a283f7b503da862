/*
 * Cup titles; NONE aliases UNKNOWN at zero, so the two compare equal.
 */
namespace BraleZo.ReversiD.Common {
	public enum CupTitleId {
		UNKNOWN,
		LEGEND,
		SUPERSTAR,
		CHARISMA,
		VETERAN,
		ROOKIE,
		AMATEUR,
		// No title.
		NONE = UNKNOWN,
	}
}
