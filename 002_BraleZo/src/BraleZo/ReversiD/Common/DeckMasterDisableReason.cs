/*
 * Deck master disable reasons, one for each of three tribes, with UNKNOWN at zero.
 */
namespace BraleZo.ReversiD.Common {
	public enum DeckMasterDisableReason {
		UNKNOWN,
		SHORT_GOD,
		SHORT_DEMON,
		SHORT_DRAGON
	}
}
