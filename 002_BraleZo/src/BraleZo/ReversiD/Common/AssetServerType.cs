/*
 * Asset server choice of main, sub or local; MAIN is the zero default.
 */
namespace BraleZo.ReversiD.Common {
	public enum AssetServerType {
		MAIN,
		SUB,
		LOCAL
	}
}
