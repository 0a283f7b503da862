/*
 * Blink strengths: UNKNOWN is 0, then SOFT and HARD.
 */
#region Usage


#endregion

namespace BraleZo.ReversiD.Presentations
{
	public enum BlinkType
	{
		UNKNOWN,
		SOFT,
		HARD
	}
}
