/*
 * Class tiers from bronze to diamond; UNKNOWN is zero and BRONZE is 1.
 */
namespace BraleZo.ReversiD.Common {
	public enum ClassCategory {
		UNKNOWN,
		BRONZE,
		SILVER,
		GOLD,
		PLATINUM,
		DIAMOND,
	}
}
