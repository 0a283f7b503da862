/*
 * Expression kinds a display can hold: bonus, penalty, any or override.
 */
namespace BraleZo.ReversiD.Battles.Views {
	public enum ExpressionType {
		BONUS,
		PENALTY,
		ANY,
		OVERRIDE,
	}
}
