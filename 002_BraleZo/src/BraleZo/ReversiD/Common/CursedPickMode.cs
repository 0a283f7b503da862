/*
 * Whether to pick cursed or uncursed pieces; UNKNOWN is zero.
 */
namespace BraleZo.ReversiD.Common {
	public enum CursedPickMode {
		UNKNOWN,
		CURSED,
		UNCURSED
	}
}
