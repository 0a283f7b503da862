/*
 * Battle resource keys: NONE is 0, the tribe keys take 1 to 4 and the cell-text keys take 5 to 11.
 */
namespace BraleZo.ReversiD.Battles.Views {
	public enum BattleExternalResource {
		NONE,
		// 部族情報
		Tribe_GOD,
		Tribe_DEMON,
		Tribe_DRAGON,
		Tribe_ALL,
		// マス文字列
		Cell_HEAL,
		Cell_DMG_A,
		Cell_DMG_B,
		Cell_SAVOID,
		Cell_QUESTION,
		Cell_BLACKONLY,
		Cell_WHITEONLY,
	}
}
