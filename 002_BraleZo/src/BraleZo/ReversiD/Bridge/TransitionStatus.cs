namespace BraleZo.ReversiD.Bridge {
	/// <summary>
	/// UNKNOWN is 0, and the four RESTRICTION_ members sit between TO_PVP and ERROR.
	/// </summary>
	public enum TransitionStatus {
		UNKNOWN,
		PROCCESING,
		NORMAL,
		TO_QUEST,
		TO_PVP,
		RESTRICTION_FRIENDS,
		RESTRICTION_CLASSMATCH,
		RESTRICTION_COLOSSEUM,
		RESTRICTION_PVPCUP,
		ERROR,
	}
}
