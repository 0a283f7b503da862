/*
 * Deck assist modes from normal to custom, with UNKNOWN at zero.
 */
namespace BraleZo.ReversiD.Common {
	public enum DeckAssistType {
		UNKNOWN,
		NORMAL,
		MAX_COST,
		CLASS_MATCH,
		CUP,
		DECK_MASTER,
		CUSTOM
	}
}
