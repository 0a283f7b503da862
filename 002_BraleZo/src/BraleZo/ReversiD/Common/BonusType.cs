/*
 * Bonus type codes: UNKNOWN is zero, and the nine two-letter codes are numbered 1 to 9.
 */
namespace BraleZo.ReversiD.Common {
	public enum BonusType {
		UNKNOWN,
		SH,
		DA,
		DB,
		EA,
		EB,
		GA,
		GB,
		PA,
		PB
	}
}
