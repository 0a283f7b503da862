using System;
using System.Collections;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Views;

namespace BraleZo.ReversiD.Battles.Views {
	/// <summary>
	/// ダメージ表示
	/// 変更を終えた状態
	///               Heal    Poison   Drain
	/// DispalyValue  Heart   Poison   Poison
	/// IsHeal        true    false    false
	/// </summary>
	public interface IDamageDisplay : IHpBarEffector, IDisplay {
		SkillDamageType Type { get; }

		/// <summary>
		/// No conversion leads to Drain; Drain only converts toward Poison. Each conversion is a
		/// coroutine and must be iterated.
		/// </summary>
		IEnumerator PoisonToHeal();

		IEnumerator HealToPoison();

		IEnumerator DrainToPoison();

		/// <summary>
		/// ラベルの有無
		/// </summary>
		bool HasLabel { get; }

		/// <summary>
		/// 表示ラベルを追加
		/// </summary>
		void AddLabel(IDisplay label, string labelName);

		/// <summary>
		/// 表示ラベルを除去
		/// </summary>
		void RemoveLabel();

		/// <summary>
		/// 表示ラベルを表示
		/// </summary>
		IEnumerator Show_Label();

		/// <summary>
		/// 表示ラベルを削除
		/// </summary>
		/// <returns></returns>
		IEnumerator HideLabel();

		/// <summary>
		/// 浄化の数値を加算
		/// </summary>
		/// <param name="protection"></param>
		void AddProtection(float protection);

		/// <summary>
		/// 特定の演出が成されているかどうか
		/// </summary>
		/// <param name="exprType"></param>
		/// <returns></returns>
		bool HasExpression(ExpressionType exprType);

		/// <summary>
		/// 演出情報を追加
		/// </summary>
		/// <param name="exprType"></param>
		IExpression AddExpression(ExpressionType exprType);

		/// <summary>
		/// 演出情報を取得
		/// </summary>
		/// <param name="exprType"></param>
		/// <returns></returns>
		IExpression GetExpression(ExpressionType exprType);

		/// <summary>
		/// 最終表示に残っているかどうか
		/// </summary>
		bool IsLastDisplay { get;}
	}

	/// <summary>
	/// Value has no setter; through this interface it changes only via Increment and Multiple.
	/// </summary>
	public interface IExpression {
		float Value { get;}

		IEnumerator Increment(bool initialVisible = true);

		IEnumerator Multiple(float dest = 1, bool initialVisible = true);
	}
}
