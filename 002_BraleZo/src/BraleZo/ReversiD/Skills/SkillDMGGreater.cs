/*
 * Condition that passes when skill damage to the opponent reaches a threshold taken from the
 * absl_cond parameter. Equality and hashing depend on that threshold.
 */
using System;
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
	public class SkillDMGGreater : DefaultCondition
	{
        [JsonProperty]
		private readonly int _skillDMGGreaterThan;

		public SkillDMGGreater(JSONNode param)
		{
			// SkillParamParser yields 0 when absl_cond is absent, and the resolved value is
			// truncated to int.
			_skillDMGGreaterThan = (int)BattleUtils.ResolveParamAbsolute(SkillParamParser.Parse<int>("absl_cond", param, 0));
		}

		[JsonConstructor]
		public SkillDMGGreater(int skillDMGGreaterThan)
		{
			_skillDMGGreaterThan = skillDMGGreaterThan;
		}

		public override bool CanInvoke(ISkill skill, ModelVisitor mVisitor, RoutingVisitor visitor, bool calledAsGroupElement = false)
		{
			// The comparison is inclusive, so a threshold of 8 passes at exactly 8 skill damage.
			return mVisitor.SkillDMG_ToOpponent >= _skillDMGGreaterThan;
		}

		public override int GetHashCode()
		{
			return _skillDMGGreaterThan;
		}

		public override bool Equals(object obj)
		{
			if (!base.Equals(obj))
			{
				return false;
			}

			var instance = obj as SkillDMGGreater;
			if (null == instance)
			{
				return false;
			}

			return instance._skillDMGGreaterThan == _skillDMGGreaterThan;
		}
	}
}
