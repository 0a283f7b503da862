using System.Collections;

namespace BraleZo.ReversiD.Battles.Views {
	public interface ICanPrevent {
		/// <summary>
		/// ロック状態、保護状態を維持したまま戦況から外す
		/// </summary>
		/// <returns></returns>
		IEnumerator EternalPrevent();

		/// <summary>
		/// 外してロック状態にする
		/// </summary>
		/// <returns></returns>
		IEnumerator Prevent();

		/// <summary>
		/// 戻してロック解除する
		/// </summary>
		/// <returns></returns>
		IEnumerator UnPrevent();

		bool IsLock { get; }

		/// <summary>
		/// useIcon defaults to true, matching LockPiecesExcept in IBattleUI. Lock and UnLock are
		/// immediate, while Prevent and UnPrevent are coroutines.
		/// </summary>
		void Lock(bool useIcon = true);

		void UnLock();
	}
}
