/*
 * Single call that sets a piece's enabled state from a PieceMessage.
 */
namespace BraleZo.ReversiD.Battles.Presentations.Pieces {
	public interface IPieceInteraction {
		void SetEnabled(PieceMessage message);
	}
}
