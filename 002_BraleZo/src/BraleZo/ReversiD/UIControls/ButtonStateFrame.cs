using BraleZo.ReversiD.Utils;
using UnityEngine;

namespace BraleZo.ReversiD.UIControls
{
	/// <summary>
	/// Button State に同期させるフレーム制御用
	/// </summary>
	public enum ButtonStateFrame
	{
		/// <summary>
		/// 通常
		/// </summary>
		NORMAL = 1,

		/// <summary>
		/// ハイライト
		/// </summary>
		HIGHLIGHTED,

		/// <summary>
		/// 選択状態
		/// </summary>
		SELECTED,

		/// <summary>
		/// 無効
		/// </summary>
		DISABLED,
	};
}
