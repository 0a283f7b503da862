/*
 * When a queued action runs; Immidiately is the zero default.
 */
namespace BraleZo.ReversiD.Chat {
	public enum ExecuteTiming
	{
		/// <summary>リストインしたらすぐに実行される</summary>
		Immidiately,
		/// <summary>ターン終了後まで実行されない</summary>
		NextTurnCount,
	}
}
