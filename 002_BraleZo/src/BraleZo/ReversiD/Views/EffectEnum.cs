#region Usage


#endregion

namespace BraleZo.ReversiD.Views
{
	/// <summary>
	/// Kinds of bonus shown in a class match result, with TOTAL_BONUS being the sum.
	/// </summary>
	public enum EffectEnum
	{
		/// <summary>
		/// 勝利回数.
		/// </summary>
		WIN_COUNT,
		
		/// <summary>
		/// 連勝.
		/// </summary>
		CONTINUOUS_WIN,
		
		/// <summary>
		/// ランキング差分.
		/// </summary>
		RANK_DIFF,

		/// <summary>
		/// ボーナス合計.
		/// </summary>
		TOTAL_BONUS,
	}
}
