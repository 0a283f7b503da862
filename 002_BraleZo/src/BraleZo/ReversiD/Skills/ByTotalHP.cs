/*
 * Scales the caster's total HP by an offset plus a resolved percentage, both read from JSON.
 * Equality and hashing use only the percentage and ignore the offset.
 */
using Newtonsoft.Json;
using SimpleJSON;
using BraleZo.ReversiD.Battles.Models;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Utils;

namespace BraleZo.ReversiD.Skills {
	public class ByTotalHP : AbstractCalcMethod {
		[JsonProperty]
		private readonly float _value;
		[JsonProperty]
		private readonly float _offset;

		public ByTotalHP (JSONNode param) {
			// A null node leaves both fields at their float default of 0.
			if (param == null)
				return;
			_value = BattleUtils.ResolveParamPercent(SkillParamParser.Parse<float>("per",param,100f));
			// The offset defaults to 1 when absent.
			_offset = SkillParamParser.Parse<float>("offset",param,1f);
		}

		[JsonConstructor]
		public ByTotalHP(float value, float offset) {
			_value = value;
			_offset = offset;
		}

		public override float Value() {
			return _offset + _value;
		}

		public override float Value(ModelVisitor turnModel) {
			// For example, total HP 1000, a resolved value of 0.2 and offset 1 give 1000 × 1.2 =
			// 1200.
			return turnModel.Self_TotalHP * (_offset + _value);
		}

		public override int GetHashCode () {
			return _value.GetHashCode();
		}

		public override bool Equals(object obj) {
			ByTotalHP x = obj as ByTotalHP;
			return x != null && x._value.IsEqualsFloat(_value);
		}
	}
}
