/*
 * Horizontal alignment: LEFT is zero, then CENTER and RIGHT.
 */
namespace BraleZo.ReversiD.Common {
	public enum Align {
		LEFT,
		CENTER,
		RIGHT
	}
}
