/*
 * Battle outcomes, including clear, giveup and no game; UNKNOWN is zero.
 */
namespace BraleZo.ReversiD.Common {
	public enum BattleResult {
		UNKNOWN,
		WIN,
		LOSE,
		CLEAR,
		GIVEUP,
		NOGAME
	}
}
