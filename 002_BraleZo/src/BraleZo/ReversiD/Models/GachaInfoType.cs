/*
 * Gacha info kinds starting at 1: OTHER 1, CERTAINTY_A 2, CERTAINTY_S 3, so 0 matches none.
 */
namespace BraleZo.ReversiD.Models
{
	public enum GachaInfoType
	{
		OTHER = 1,
		CERTAINTY_A,
		CERTAINTY_S,
	}
}
