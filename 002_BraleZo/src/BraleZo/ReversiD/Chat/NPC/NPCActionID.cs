namespace BraleZo.ReversiD.Chat.NPC {
	/// <summary>
	/// Values are explicit and start at 1, so a zero-initialised field matches no member.
	/// </summary>
	public enum NPCActionID {
		/// <summary>マス配置</summary>
		ID1 = 1,
		/// <summary>特定マスなどキャラを活かしやすいマスに駒が配置された時</summary>
		ID2 = 2,
		/// <summary>ダメージ大</summary>
		ID3 = 3,
		/// <summary>ダメージ小</summary>
		ID4 = 4,
		/// <summary>特性発動</summary>
		ID5 = 5,
		/// <summary>残り7ターンで台詞タイマー再開</summary>
		ID6 = 6,
		/// <summary>特定マスにFLIP</summary>
		ID7 = 7,
		/// <summary>
		/// UNKNOWN is 999 and sits among the IDs; because values are explicit, member order changes
		/// no number.
		/// </summary>
		UNKNOWN = 999,
		/// <summary>ガードシールドにFLIP</summary>
		ID8 = 8,
		/// <summary>回避マスにFLIP</summary>
		ID9 = 9,
		/// <summary>封印マスにFLIP</summary>
		ID10 = 10,
		/// <summary>毒マスにFLIP</summary>
		ID11 = 11,
		/// <summary>o05・o06・o07への返信</summary>
		ID13 = 13
	}
}
