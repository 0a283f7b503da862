/*
 * A coroutine calculation, plus a flag that reports whether the calculation is still running.
 */
using System.Collections;

namespace BraleZo.ReversiD.Battles.Views {
	/// <summary>
	/// カウントアップ兼バフ・デバフ算出可能な画面描画インタフェース
	/// </summary>
	public interface ICalculatable {
		IEnumerator Calc();
		bool IsCalcurating { get; }
	}
}
