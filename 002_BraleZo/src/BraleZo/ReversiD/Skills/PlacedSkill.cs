/*
 * Condition for a skill owned by the side not taking the turn. It passes when the turn has a
 * placed skill and that skill's own CanInvoke succeeds.
 */
using BraleZo.ReversiD.Battles.Models;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Utils;
using LitJson;
using Newtonsoft.Json;
using UnityEngine;
using SimpleJSON;

namespace BraleZo.ReversiD.Skills
{
	public class PlacedSkill : DefaultCondition
	{
		public PlacedSkill()
		{

		}

		public override bool CanInvoke(ISkill skill, ModelVisitor mVisitor, RoutingVisitor visitor, bool calledAsGroupElement = false)
		{
			// The null check has to come before the delegated CanInvoke call.
			return !skill.IsPrevented && skill.Region == mVisitor.TurnRegion.InvertRegion() && mVisitor.PlacedSkill != null && mVisitor.PlacedSkill.CanInvoke(mVisitor, visitor);
		}
	}
}
