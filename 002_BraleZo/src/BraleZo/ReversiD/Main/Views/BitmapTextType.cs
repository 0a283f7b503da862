/*
 * Kinds of bitmap text: piece, power-up, counter and stage number.
 */
namespace BraleZo.ReversiD.Main.Views
{
	public enum BitmapTextType
	{
		PIECE,
		POWER_UP,
		COUNTER,
		STAGE_NO
	};
}
