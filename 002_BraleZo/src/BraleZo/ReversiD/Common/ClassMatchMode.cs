/*
 * Class match modes; NORMAL is the zero default, followed by promotion and ranking.
 */
namespace BraleZo.ReversiD.Common {
	public enum ClassMatchMode {
		/// <summary>昇格戦でないとき</summary>
		NORMAL,
		/// <summary>昇格戦のとき</summary>
		PROMOTION,
		/// <summary>頂上対決のとき</summary>
		RANKING
	}
}
