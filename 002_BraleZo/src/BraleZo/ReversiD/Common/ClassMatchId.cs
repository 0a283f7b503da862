namespace BraleZo.ReversiD.Common {
	public enum ClassMatchId {
		UNKNOWN,

		/// <summary>
		/// BR_3 starts at 2, so no member is 1, and DI_0 ends at 21.
		/// </summary>
		BR_3 = 2,
		BR_2,
		BR_1,
		BR_0,

		SI_3,
		SI_2,
		SI_1,
		SI_0,

		GO_3,
		GO_2,
		GO_1,
		GO_0,

		PL_3,
		PL_2,
		PL_1,
		PL_0,

		DI_3,
		DI_2,
		DI_1,
		DI_0,

		// Named by the class match screens and models: the master class above DI_0, the highest
		// class of a player who has just reached diamond, and no class (no restriction).
		MASTER_01,
		DIAMOND_INIT,
		NONE = UNKNOWN
	}
}
