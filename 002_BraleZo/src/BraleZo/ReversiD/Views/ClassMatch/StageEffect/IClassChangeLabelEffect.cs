using System;

namespace BraleZo.ReversiD.Views.ClassMatch.StageEffect
{
	/// <summary>
	/// クラスチェンジのラベルエフェクトインターフェース
	/// </summary>
	public interface IClassChangeLabelEffect
	{
		/// <summary>
		/// アニメーション開始
		/// </summary>
		void StartAnimation(Action completion);
	}
}
