/*
 * Scales one side's HP as it stood at the start of the turn by a multiplier read from JSON. This
 * keeps the result independent of damage taken later in the turn.
 */
using Newtonsoft.Json;
using SimpleJSON;
using BraleZo.ReversiD.Battles.Models;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Utils;

namespace BraleZo.ReversiD.Skills {
	public class ByHPBeforeATK : AbstractCalcMethod {
		[JsonProperty]
		private readonly float value;
		[JsonProperty]
		private readonly SkillTarget target;

		public ByHPBeforeATK (JSONNode param) {
			value = BattleUtils.ResolveParam_ForCalcMethod(param ["param"]);

			target = AbstractCalcMethod.ToEnum<SkillTarget>("target",param["var"]);
		}

		[JsonConstructor]
		public ByHPBeforeATK(float value, SkillTarget target) {
			this.value = value;
			this.target = target;
		}

		public override float Value(ModelVisitor turnModel) {
			// The HP values are static members of ModelVisitor, so the turnModel argument is not
			// read here. Any target other than SELF uses the opponent's value. For example, a
			// start HP of 1200 and value 0.25 give 300.
			return (target == SkillTarget.SELF ? ModelVisitor.Self_CurrentHP_At_TurnStart : ModelVisitor.Opponent_CurrentHP_At_TurnStart) * value;
		}

		public override int GetHashCode () {
			int hash = 17;
			hash *= (23 + value.GetHashCode());
			hash *= (23 + target.GetHashCode());
			return hash;
		}

		public override bool Equals(object obj) {
			ByHPBeforeATK x = obj as ByHPBeforeATK;
			if (x == null)
				return false;
			return x.value.IsEqualsFloat(value) && x.target == target;
		}
	}
}
