using Newtonsoft.Json;
using SimpleJSON;
using UnityEngine;
using BraleZo.ReversiD.Battles.Models;

namespace BraleZo.ReversiD.Skills
{
	/// <summary>
	/// Class that implements interface ICalcMethod.<br />
	/// This class (method) outputs the value charged for the skill at the current turn.<br />
	///	<br />
	/// インターフェース ICalcMethod を実装したクラス.<br />
	/// このクラス(メソッド)は現在のターンにおけるスキルのチャージ値を出力します.<br />
	/// <br />
	/// </summary>
	public class ByChargedValue : AbstractCalcMethod
	{
		/// <summary>
		/// 計算値.
		/// </summary>
		[JsonProperty]
		private readonly float value;

		/// <summary>
		/// Initializes a new instance of the <see cref="ByChargedValue"/> class.
		/// </summary>
		/// <param name="param"> パラメータ.</param>
		public ByChargedValue(JSONNode param)
		{
			// The JSON parameters are not read. The stored value only feeds equality and hashing
			// and never affects the result.
			value = 1f;
		}

		[JsonConstructor]
		public ByChargedValue(float value)
		{
			this.value = value;
		}

		/// <summary>
		/// 計算値を取得する.
		/// 現在のターンにおけるスキルのチャージ値を出力する.
		/// </summary>
		/// <param name="turnModel"> ターンモデル. </param>
		/// <returns> 計算値. </returns>
		public override float Value(ModelVisitor turnModel, string skillUqId)
		{
			// The result comes from the registry for this skill id at the current turn count, not
			// from the stored value.
			return turnModel.ChargedValueRegistry.GetChargedValue(skillUqId, turnModel.TurnCount);
		}

		public override int GetHashCode()
		{
			// Hashing uses the exact float while Equals goes through IsEqualsFloat, so two
			// near-equal instances can compare equal yet hash differently.
			return value.GetHashCode();
		}

		public override bool Equals(object obj)
		{
			var other = obj as ByChargedValue;
			return other != null && ReversidUtils.IsEqualsFloat(other.value, value);
		}
	}
}
