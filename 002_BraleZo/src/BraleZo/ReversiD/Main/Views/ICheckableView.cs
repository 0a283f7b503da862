#region Usage

using System;

#endregion

namespace BraleZo.ReversiD.Main.Views
{
	/// <summary>
	/// チェック機能を持つ View 共通インターフェース
	/// </summary>
	public interface ICheckableView
	{
		/// <summary>
		/// Check 種別
		/// </summary>
		CheckableType Type { get; }

		/// <summary>
		/// Check 状態
		/// </summary>
		bool Checked { get; }

		/// <summary>
		/// 破棄
		/// </summary>
		void Destroy();
	}
}
