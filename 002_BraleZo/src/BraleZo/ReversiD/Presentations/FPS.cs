/*
 * Frame-rate presets whose values are the rates themselves: 30, 45 and 60.
 */
#region Usage


#endregion

namespace BraleZo.ReversiD.Presentations
{
	public enum FPS
	{
		LOW = 30,
		MEDIUM = 45,
		HIGH = 60,
	}
}
