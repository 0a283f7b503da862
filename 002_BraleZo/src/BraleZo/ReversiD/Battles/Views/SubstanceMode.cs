/*
 * BOARD aliases WITHOUT_CAMERAZOOM; both are zero and compare equal.
 */
namespace BraleZo.ReversiD.Battles.Views {
	/// <summary>
	/// カメラズームの有無で実体化させるかどうか
	/// </summary>
	public enum SubstanceMode {
		WITHOUT_CAMERAZOOM,
		CAMERAZOOM,
		BOARD = WITHOUT_CAMERAZOOM,
	}
}
