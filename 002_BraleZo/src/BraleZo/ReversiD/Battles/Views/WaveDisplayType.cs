/*
 * The aliases map onto earlier values, and LOSE equals GAME_OVER while LOSEPVP equals YOU_LOSE.
 */
namespace BraleZo.ReversiD.Battles.Views {
	public enum WaveDisplayType {
		UNKNOWN,
		YOU_WIN,
		YOU_LOSE,
		GAME_OVER,
		STAGE_CLEAR,
		FINAL_BATTLE,
		EXTRA_BATTLE,
		NONE = UNKNOWN,
		WIN = YOU_WIN,
		LOSE = GAME_OVER,
		LOSEPVP = YOU_LOSE,
		CLEAR = STAGE_CLEAR,
	}
}
