/*
 * Condition that passes when at least one entry in the own deck's backstage has ATK at or above a
 * threshold resolved from the skill's param node.
 */
using UniLinq;
using BraleZo.ReversiD.Battles.Models;
using BraleZo.ReversiD.Utils;
using Newtonsoft.Json;
using UnityEngine;
using SimpleJSON;
using Card = BraleZo.ReversiD.Models.ICard;

namespace BraleZo.ReversiD.Skills
{
	public class ATKGreater : DefaultCondition
	{
		[JsonProperty]
		private readonly int _value;

		public ATKGreater(JSONNode param)
		{
			_value = (int)BattleUtils.ResolveParam_ForCondition(param["param"]);
		}

		[JsonConstructor]
		public ATKGreater(int value)
		{
			_value = value;
		}

		public override bool CanInvoke(ISkill skill, ModelVisitor mVisitor, RoutingVisitor visitor, bool calledAsGroupElement = false)
		{
			// An empty backstage makes Any return false, so the condition fails.
			return mVisitor.Deck_self.BackStage.AllEntries.Any(piece => piece.ATK >= _value);
		}
	}
}
