/*
 * HP bar colours, with UNKNOWN as the first value.
 */
namespace BraleZo.ReversiD.Views
{
	public enum HPBarColor
	{
		UNKNOWN,
		YELLOW,
		ORANGE,
		RED,
		PINK,
		GREEN
    }
}
