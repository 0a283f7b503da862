/*
 * Maps a deck type to the navigation bar's colour style, title icon and subtitle text; class-match
 * and cup decks get their own values.
 */
namespace BraleZo.ReversiD.Utils {
	public static class NavigationBarStyleUtils {
		public static NavigationBarStyle GetStyle(Common.DeckType deckType) {
			switch(deckType) {
			case Common.DeckType.CLASS_MATCH:
				return NavigationBarStyle.BLUE;
			case Common.DeckType.CUP:
				return NavigationBarStyle.PURPLE;
			case Common.DeckType.NORMAL:
			// NORMAL and every unlisted type share the brown fallback.
			default:
				return NavigationBarStyle.BROWN;
			}
		}

		public static NavigationBarTitleIcon GetTitleIcon(Common.DeckType deckType) {
			switch(deckType) {
			case Common.DeckType.CLASS_MATCH:
				return NavigationBarTitleIcon.CLASS_MATCH;
			case Common.DeckType.CUP:
				return NavigationBarTitleIcon.EVENT;
			case Common.DeckType.NORMAL:
			default:
				return NavigationBarTitleIcon.UNKNOWN;
			}
		}

		public static string GetSubTitle(Common.DeckType deckType){
			switch(deckType) {
			case Common.DeckType.CLASS_MATCH:
				return "クラスマッチ";
			case Common.DeckType.CUP:
				return "イベント";
			// Only class-match and cup decks have a subtitle, so every other type gets null.
			default:
				return null;
			}
		}
	}
}
