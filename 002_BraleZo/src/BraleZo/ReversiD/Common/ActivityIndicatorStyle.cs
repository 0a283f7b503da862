/*
 * Activity indicator looks: loading, white piece or black piece.
 */
namespace BraleZo.ReversiD.Common {
	public enum ActivityIndicatorStyle {
		LOADING,
		PIECE_WHITE,
		PIECE_BLACK
	}
}
