/*
 * Condition that compares a damage value against an exclusive upper bound. A protection type read
 * from JSON decides whether normal attack damage or skill damage is checked.
 */
using BraleZo.ReversiD.Battles.Models;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Utils;
using LitJson;
using Newtonsoft.Json;
using UnityEngine;
using SimpleJSON;
using Card = BraleZo.ReversiD.Models.ICard;

namespace BraleZo.ReversiD.Skills
{
	public class DMGLesser : DefaultCondition
	{
        [JsonProperty]
		private readonly int _lessThan;

        [JsonProperty]
		private readonly ProtectionType _type;

		public DMGLesser(JSONNode param)
		{
			// The bound comes from param.absl_cond, else var.absl_cond, else 0.
			_lessThan = param["param"]["absl_cond"] != null ? (int)BattleUtils.ResolveParamAbsolute(param["param"]["absl_cond"].AsFloat) :
				(param["var"]["absl_cond"] != null ? (int)BattleUtils.ResolveParamAbsolute(param["var"]["absl_cond"].AsFloat) : 0);
			_type = param["var"]["type"] != null ? param["var"]["type"].ToEnum<ProtectionType>() : ProtectionType.UNKNOWN;
		}

		[JsonConstructor]
		public DMGLesser(int lessThan, ProtectionType type)
		{
			_lessThan = lessThan;
			_type = type;
		}

		public override bool CanInvoke(ISkill skill, ModelVisitor mVisitor, RoutingVisitor visitor, bool calledAsGroupElement = false)
		{
			// ATK passes when mVisitor.ATK is below the bound. SKILL needs skill damage strictly
			// between 0 and the bound, so with a bound of 5 a value of 3 passes and 0 fails. Any
			// other type, UNKNOWN included, fails.
			return _type == ProtectionType.ATK ? mVisitor.ATK < _lessThan :
				(_type == ProtectionType.SKILL && mVisitor.SkillDMG_ToOpponent > 0 && mVisitor.SkillDMG_ToOpponent < _lessThan);
		}
	}
}
