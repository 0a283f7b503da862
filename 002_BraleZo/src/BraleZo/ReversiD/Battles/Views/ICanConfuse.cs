using System.Collections;

namespace BraleZo.ReversiD.Battles.Views {
	/// <summary>
	/// 混乱できる
	/// </summary>
	public interface ICanConfuse {
		/// <summary>
		/// 混乱状態にする
		/// </summary>
		/// <returns></returns>
		IEnumerator Confuse();

		/// <summary>
		/// ClearConfusion returns void, so unlike Confuse there is nothing to yield on.
		/// </summary>
		void ClearConfusion();
	}
}
