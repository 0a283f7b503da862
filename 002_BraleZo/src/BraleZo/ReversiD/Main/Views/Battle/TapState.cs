/*
 * Tells a plain tap from a long tap in battle views.
 */
#region Usage


#endregion

namespace BraleZo.ReversiD.Main.Views.Battle
{
	public enum TapState
	{
		Tap,
		LongTap,
	}
}
