/*
 * Condition that passes when the self or opponent HP ratio at turn start is at or below a fraction
 * parsed from JSON. The fraction and the target each have several fallback keys. The check reads
 * static turn-start snapshots on ModelVisitor, not the passed visitor instance.
 */
using UnityEngine;
using System;
using BraleZo.ReversiD.Battles.Models;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Utils;
using LitJson;
using Newtonsoft.Json;
using SimpleJSON;

namespace BraleZo.ReversiD.Skills
{
	public class HPLess : DefaultCondition
	{
		[JsonProperty]
		private readonly float value;

		[JsonProperty]
		private readonly SkillTarget _target;

		public HPLess(JSONNode param)
		{
			var p = param["param"];
			var v = param["var"];

			// Keys are tried in the order param.per_cond, var.per_cond, param.per, var.per, and
			// the percentage is scaled to a fraction, so 30 becomes 0.3. With no key the fraction
			// is 1, which passes at any ratio up to full HP.
			value = p != null && p["per_cond"] != null ? p["per_cond"].AsFloat * 0.01f :
				(v != null && v["per_cond"] != null ? v["per_cond"].AsFloat * 0.01f :
					(p != null && p["per"] != null ? p["per"].AsFloat * 0.01f :
						(v != null && v["per"] != null ? v["per"].AsFloat * 0.01f : 1f)));

			// var.target_cond takes precedence over var.target; with neither, the target is SELF.
			_target = v != null && v["target_cond"] != null ? v["target_cond"].ToEnum<SkillTarget>() : (v != null && v["target"] != null ? v["target"].ToEnum<SkillTarget>() : SkillTarget.SELF);
		}

		[JsonConstructor]
		public HPLess(float value, SkillTarget target)
		{
			this.value = value;
			_target = target;
		}

		public override bool CanInvoke(ISkill skill, ModelVisitor mVisitor, RoutingVisitor visitor, bool calledAsGroupElement = false)
		{
			if (_target == SkillTarget.UNKNOWN)
			{
				Debug.LogWarning("unknown target. check parameter has 'target : self | enemy'");
				return false;
			}

			int currentHP = _target == SkillTarget.SELF ? ModelVisitor.Self_CurrentHP_At_TurnStart : ModelVisitor.Opponent_CurrentHP_At_TurnStart;
			int totalHP = _target == SkillTarget.SELF ? ModelVisitor.Self_TotalHP_At_TurnStart : ModelVisitor.Opponent_TotalHP_At_TurnStart;
			// A group element skips the base check. For example, 25 of 100 HP gives a ratio of
			// 0.25, which passes a fraction of 0.3.
			return (calledAsGroupElement || base.CanInvoke(skill, mVisitor, visitor, calledAsGroupElement)) && (float)currentHP / totalHP <= value;
		}

		public override int GetHashCode()
		{
			var hash = 23;
			// The cast truncates, so every fraction below 1 contributes 0 here; Equals still tells
			// such values apart by comparing the floats.
			hash *= 37 + (int)value;
			hash *= 37 + (int)_target;
			return hash;
		}

		public override bool Equals(object obj)
		{
			if (!base.Equals(obj))
			{
				return false;
			}

			var instance = obj as HPLess;
			if (null == instance)
			{
				return false;
			}

			return ReversidUtils.IsEqualsFloat(instance.value, this.value) && instance._target == this._target;
		}
	}
}
