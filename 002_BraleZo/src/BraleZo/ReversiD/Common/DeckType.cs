namespace BraleZo.ReversiD.Common {
	/// <summary>
	/// UNKNOWN is 0 and CLASS_MATCH is 4.
	/// </summary>
	public enum DeckType {
		UNKNOWN,
		NORMAL,
		CUP,
		TRIAL_DECK,
		CLASS_MATCH,
		// The decks the colosseum selects from (PvPReadyNavigationController): a cup colosseum's
		// narrowed deck rule is the cup deck, every other colosseum takes the normal deck.
		NARROW = CUP,
		TOP = NORMAL
	}
}
