/*
 * Returns piece info for all cursed pieces, or for all uncursed ones.
 */
namespace BraleZo.ReversiD.Battles.Models {
	public interface ICurseExtractor {
		CursedPiecesInfo GetAllCursedPieces();
		CursedPiecesInfo GetAllUncursedPieces();
	}
}
