/*
 * Condition that passes when the visitor's ATK_WithProtection reaches a threshold. The threshold
 * is read from a skill's JSON parameters, or restored by Newtonsoft.Json through the annotated
 * constructor, and equality and hashing depend on it alone.
 */
using System;
using BraleZo.ReversiD.Battles.Models;
using BraleZo.ReversiD.Utils;
using LitJson;
using Newtonsoft.Json;
using UnityEngine;
using SimpleJSON;
using Card = BraleZo.ReversiD.Models.ICard;

namespace BraleZo.ReversiD.Skills
{
	public class ATKDMGGreater : DefaultCondition
	{
        [JsonProperty]
		private readonly int _atkDMGGreaterThan;

		public ATKDMGGreater(JSONNode param)
		{
			// A missing param.absl_cond gives a threshold of 0, and the resolved float is
			// truncated to int.
			_atkDMGGreaterThan = param["param"]["absl_cond"] != null ? (int)BattleUtils.ResolveParamAbsolute(param["param"]["absl_cond"].AsFloat) : 0;
		}

		[JsonConstructor]
		public ATKDMGGreater(int atkDMGGreaterThan)
		{
			_atkDMGGreaterThan = atkDMGGreaterThan;
		}

		public override bool CanInvoke(ISkill skill, ModelVisitor mVisitor, RoutingVisitor visitor, bool calledAsGroupElement = false)
		{
			// The comparison is inclusive, so a threshold of 10 passes when ATK_WithProtection is
			// exactly 10.
			return mVisitor.ATK_WithProtection >= _atkDMGGreaterThan;
		}

		public override int GetHashCode()
		{
			return _atkDMGGreaterThan;
		}

		public override bool Equals(object obj)
		{
			if (!base.Equals(obj))
			{
				return false;
			}

			var instance = obj as ATKDMGGreater;
			if (null == instance)
			{
				return false;
			}

			return instance._atkDMGGreaterThan == _atkDMGGreaterThan;
		}
	}
}
