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
		PROTECTED
	}
}
