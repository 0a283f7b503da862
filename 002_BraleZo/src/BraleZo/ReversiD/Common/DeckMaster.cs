namespace BraleZo.ReversiD.Common {
	/// <summary>
	/// UNKNOWN is 0 and DECK is 4.
	/// </summary>
	public enum DeckMaster {
		UNKNOWN,
		COMBINATION,
		CONTROL,
		BEATDOWN,
		DECK,
		// No deck master, as the deck assist names it.
		NONE = UNKNOWN,	
	}
}
