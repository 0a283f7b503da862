/*
 * Scene identifiers; ApplicationMain is zero, so None is last at 7 and is not the default.
 */
namespace BraleZo.ReversiD.Common {
	public enum ApplicationScene {
		ApplicationMain,
		Main,
		BattleMain,
		GachaMachine,
		BattleTest,
		SelectAppMode,
		BattleUITest,
		None
	}
}
