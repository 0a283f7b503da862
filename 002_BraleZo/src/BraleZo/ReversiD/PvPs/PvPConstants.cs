/*
 * Holds the shared PvP turn length of 20, which the thinking timers read as seconds.
 */
namespace BraleZo.ReversiD.PvPs
{
	public static class PvPConstants
	{
		public readonly static int TURN_TIME = 20;
	}
}
