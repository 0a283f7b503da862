/*
 * Carries an enable flag and a GameMaster to SetEnabled, where Status becomes the piece's enabled
 * state.
 */
using BraleZo.ReversiD.Models;

namespace BraleZo.ReversiD.Presentations.Pieces
{
    public class PieceMessage
    {
        public PieceMessage(GameMaster gameMaster, bool status)
        {
            GameMaster = gameMaster;
            Status = status;
        }

        public GameMaster GameMaster { get; private set; }

        public bool Status { get; private set; }
    }
}
