namespace BraleZo.ReversiD.Common {
	/// <summary>
	/// UNKNOWN is 0 and CLASS_MATCH is 4.
	/// </summary>
	public enum DeckType {
		UNKNOWN,
		NORMAL,
		CUP,
		TRIAL_DECK,
		CLASS_MATCH
	}
}
