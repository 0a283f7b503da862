/*
 * Vertical text anchoring: top, middle or bottom.
 */
#region Usage


#endregion

namespace BraleZo.ReversiD.Main.Views
{
	public enum TextBaseline
	{
		TOP,
		MIDDLE,
		BOTTOM,
	}
}
