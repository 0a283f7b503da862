namespace BraleZo.ReversiD.Common {
	/// <summary>
	/// SERVERLISTのカード情報とフラグ
	/// </summary>
	public enum CardFlag {
		/// <summary>
		/// UNKNOWN is 0, NEW is 1 and PROTECTED is 2.
		/// </summary>
		UNKNOWN,
		NEW,
		PROTECTED,
		// The card models and screens set the flag under these names too: NORMAL and UNPROTECT
		// for a card with no flag, PROTECT for a protected one.
		NORMAL = UNKNOWN,
		UNPROTECT = UNKNOWN,
		PROTECT = PROTECTED
	}
}
