/*
 * When counting happens, either after a flip or at turn start; UNKNOWN is zero.
 */
namespace BraleZo.ReversiD.Common {
	public enum CountPhaseType {
		UNKNOWN,
		AFTER_FLIPPED,
		TURN_START
	}
}
