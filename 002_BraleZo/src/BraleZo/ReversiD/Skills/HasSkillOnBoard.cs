/*
 * Condition that passes when some other skill in the state machine matches a SkillFilter built
 * from the same JSON parameters. The matching skill must be owned by a chosen side, or by either
 * side for BOTH.
 */
using UniLinq;
using BraleZo.ReversiD.Models;
using UnityEngine;
using LitJson;
using Newtonsoft.Json;
using Card = BraleZo.ReversiD.Models.ICard;
using BraleZo.ReversiD.Battles.Models;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Utils;
using SimpleJSON;

namespace BraleZo.ReversiD.Skills
{
	public class HasSkillOnBoard : DefaultCondition
	{

		[JsonProperty]
		private readonly SkillFilter _skillFilter;

		[JsonProperty]
		private readonly SkillTarget _target;

		[JsonIgnore]
		public SkillFilter SkillFilter => _skillFilter;

		[JsonIgnore]
		public SkillTarget Target => _target;



		public HasSkillOnBoard(JSONNode param = null)
		{
			_skillFilter = new SkillFilter(param);
			// With no param the filter is still built, but _target keeps the enum's default value.
			if (param == null) return;
			var v = param["var"];
			// A missing var.target means BOTH.
			_target = v != null && v["target"] != null ? v["target"].ToEnum<SkillTarget>() : SkillTarget.BOTH;
		}

		[JsonConstructor]
		public HasSkillOnBoard(SkillFilter skillFilter, SkillTarget target)
		{
			_skillFilter = skillFilter;
			this._target = target;
		}

		public override bool CanInvoke(ISkill skill, ModelVisitor mVisitor, RoutingVisitor visitor, bool calledAsGroupElement = false)
		{
			// SELF maps to the skill's own region and ENEMY to its inverse; for BOTH the region
			// test below is skipped entirely.
			Region targetRegion = _target == SkillTarget.SELF ? skill.Region : (_target == SkillTarget.ENEMY ? skill.Region.InvertRegion() : Region.BOTH);
			// The skill being evaluated is excluded, so it cannot satisfy its own condition. The
			// filter also receives the visitor's lines, trap combo state, clock bomb flag and
			// summon infos.
			return visitor.StateMachine.AllSkills.Any(s => !(s == skill) && (_target == SkillTarget.BOTH || s.Region == targetRegion) && _skillFilter.Match(s, mVisitor.FLines, mVisitor.TrapComboStatusManager, mVisitor.IsClockBombTraverse, mVisitor.SummonInfos));
		}
	}
}
