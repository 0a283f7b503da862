namespace BraleZo.ReversiD.Models
{
	/// <summary>
	/// ランチ・昼・デイリーログインボーナス種別.
	/// </summary>
	public enum LoginBonusModelType
	{
		/// <summary>
		/// ランチログインボーナス
		/// </summary>
		MORNING = 0,
		/// <summary>
		/// 昼ログインボーナス
		/// </summary>
		NOON,
		/// <summary>
		/// デイリーログインボーナス
		/// </summary>
		NIGHHT,
	}
}
