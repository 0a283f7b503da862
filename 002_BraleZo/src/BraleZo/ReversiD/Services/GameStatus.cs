#region Usage


#endregion

namespace BraleZo.ReversiD.Services
{
	/// <summary>
	/// Match phases in order: prepare, start, sync turn time, place a piece, then presentation.
	/// </summary>
	public enum GameStatus
	{
		/// <summary>
		/// Ready my private message
		/// </summary>
		PREPARING,

		/// <summary>
		/// Ready to start PvP
		/// </summary>
		STARTING,

		/// <summary>
		/// Subtracting Delay Time
		/// </summary>
		TURN_START_SYNCING,

		/// <summary>
		/// I should putting cell!
		/// </summary>
		PUT_PIECE,

		/// <summary>
		/// Game play online!
		/// </summary>
		PRESENTATION,
		// No game yet.
		NONE,
	}
}
