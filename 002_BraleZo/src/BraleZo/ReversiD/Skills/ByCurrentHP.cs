/*
 * Scales one side's current HP by a multiplier. The multiplier comes from the "param" node and the
 * side from the "target" entry under "var".
 */
using Newtonsoft.Json;
using SimpleJSON;
using BraleZo.ReversiD.Battles.Models;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Utils;

namespace BraleZo.ReversiD.Skills {
	public class ByCurrentHP : AbstractCalcMethod {
		[JsonProperty]
		private readonly float value;
		[JsonProperty]
		private readonly SkillTarget target;

		public ByCurrentHP (JSONNode param)	{
			value = BattleUtils.ResolveParam_ForCalcMethod(param ["param"]);
			target = AbstractCalcMethod.ToEnum<SkillTarget>("target",param["var"]);
		}

		[JsonConstructor]
		public ByCurrentHP(float value, SkillTarget target) {
			this.value = value;
			this.target = target;
		}

		public override float Value(ModelVisitor turnModel) {
			// Any target other than SELF reads the opponent's HP. For example, SELF with
			// Self_CurrentHP 800 and value 0.5 gives 400.
			return (target == SkillTarget.SELF ? turnModel.Self_CurrentHP : turnModel.Opponent_CurrentHP) * value;
		}

		public override int GetHashCode () {
			int hash = 17;
			// Each field adds 23 and is multiplied in, starting from 17, so both fields affect the
			// hash.
			hash *= (23 + value.GetHashCode());
			hash *= (23 + target.GetHashCode());
			return hash;
		}

		public override bool Equals(object obj) {
			ByCurrentHP x = obj as ByCurrentHP;
			if (x == null)
				return false;
			return x.value.IsEqualsFloat(value) && x.target == target;
		}
	}
}
