/*
 * Battle states from startup through each side's turn to end, giveup or simulation; UNKNOWN is
 * zero.
 */
namespace BraleZo.ReversiD.Battles.Models {
	public enum State {
		UNKNOWN,
		START_UP,
		START_PvP,
		START_QUEST,
		SETUP,
		PLAYERS_TURN,
		OPPONENT_TURN,
		END,
		GIVEUP,
		SIMULATION,
	}
}
