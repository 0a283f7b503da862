/*
 * Computes the missing share of one side's HP, scaled by an absolute amount read as "absl", and
 * rounds the result to two decimals.
 */
using Newtonsoft.Json;
using System;
using UnityEngine;
using SimpleJSON;
using BraleZo.ReversiD.Battles.Models;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Utils;

namespace BraleZo.ReversiD.Skills {
	public class HPDiff : AbstractCalcMethod {
		[JsonProperty]
		private readonly float value;
		[JsonProperty]
		private readonly SkillTarget target;

		public HPDiff (JSONNode param) {
			// The parameter is parsed as an int and stored as a float.
			value = SkillParamParser.Parse<int> ("absl", param, 0);
			target = SkillParamParser.Parse<SkillTarget> ("target", param, SkillTarget.UNKNOWN);
		}

		[JsonConstructor]
		public HPDiff (float value, SkillTarget target) {
			this.value = value;
			this.target = target;
		}

		public override float Value (ModelVisitor turnModel) {
			int max = target == SkillTarget.SELF ? turnModel.Self_TotalHP : turnModel.Opponent_TotalHP;
			int current = target == SkillTarget.SELF ? turnModel.Self_CurrentHP : turnModel.Opponent_CurrentHP;
			// Negative current HP is clamped to 0. For example, max 1000, current 250 and value 40
			// give 0.75 × 40 = 30.
			float result = (1 - (current >= 0 ? current : 0) / (float)max) * value;
			double pow = System.Math.Pow (10, 2);
			// Rounds to two decimals, with halves rounded away from zero. For example, 1.2345
			// becomes 123.95, floors to 123 and returns 1.23.
			return (float)((result > 0f ? System.Math.Floor (result * pow + 0.5d) : System.Math.Ceiling (result * pow - 0.5d)) / pow);
		}

		public override int GetHashCode () {
			int hash = 17;
			hash *= (23 + value.GetHashCode ());
			hash *= (23 + target.GetHashCode ());
			return hash;
		}

		public override bool Equals (object obj) {
			HPDiff x = obj as HPDiff;
			if (x == null)
				return false;
			return x.value.IsEqualsFloat (value) && x.target == target;
		}
	}
}
