/*
 * Condition that passes when the chosen side is below full HP and the skill is not prevented.
 */
using BraleZo.ReversiD.Battles.Models;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Models;
using Newtonsoft.Json;
using UnityEngine;
using SimpleJSON;

namespace BraleZo.ReversiD.Skills
{
	public class IsNotFullHP : DefaultCondition
	{
        [JsonProperty]
		private readonly SkillTarget _target;

		public IsNotFullHP(JSONNode param)
		{
			_target = param["var"]["target"] != null ? param["var"]["target"].ToEnum<SkillTarget>() : SkillTarget.UNKNOWN;
		}

		[JsonConstructor]
		public IsNotFullHP(SkillTarget target)
		{
			_target = target;
		}

		public override bool CanInvoke(ISkill skill, ModelVisitor mVisitor, RoutingVisitor visitor, bool calledAsGroupElement = false)
		{
			// Only SELF reads own HP. Every other target, including the UNKNOWN default for a
			// missing var.target, checks the opponent's HP.
			return !skill.IsPrevented && (_target == SkillTarget.SELF ? mVisitor.Self_CurrentHP != mVisitor.Self_TotalHP : mVisitor.Opponent_CurrentHP != mVisitor.Opponent_TotalHP);
		}
	}
}
