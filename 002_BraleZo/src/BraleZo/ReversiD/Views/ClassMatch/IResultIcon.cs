using BraleZo.ReversiD.Battles.Models.ClassMatch;

namespace BraleZo.ReversiD.Views.ClassMatch
{
	/// <summary>
	/// クラスマッチ結果表示用アイコン
	/// </summary>
	internal interface IResultIcon
	{
		/// <summary>
		/// クラスマッチ戦闘結果
		/// </summary>
		PromotionalBattleResult Result { set; }

		/// <summary>
		/// 結果表示対象のアイコンであるか
		/// </summary>
		bool IsTargetIcon { get; }
	}
}
