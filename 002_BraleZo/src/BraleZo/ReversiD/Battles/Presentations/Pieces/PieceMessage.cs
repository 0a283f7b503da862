/*
 * Carries an enabled flag for pieces, together with the game master that triggered it, which may
 * be null.
 */
using BraleZo.ReversiD.Battles.Models;

namespace BraleZo.ReversiD.Battles.Presentations.Pieces
{
	public class PieceMessage
	{
		public PieceMessage (GameMaster gameMaster, bool status)
		{
			GameMaster = gameMaster;
			Status = status;
		}

		public GameMaster GameMaster {
			get;
			private set;
		}

		public bool Status {
			get;
			private set;
		}

	}
}
