/*
 * Variant of TribeCount that keeps its parsing, counting and comparison but passes or fails on the
 * count alone.
 */
using BraleZo.ReversiD.Battles.Models;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Utils;
using LitJson;
using Newtonsoft.Json;
using UnityEngine;
using SimpleJSON;

namespace BraleZo.ReversiD.Skills
{
	public class TribeCountIgnoreRegion : TribeCount
	{
		public TribeCountIgnoreRegion(JSONNode param) : base(param)
		{
			
		}


		[JsonConstructor]
		public TribeCountIgnoreRegion(Tribe tribe_cond, SkillTarget target_cond, SkillRange range, string piece, string compare)
		: base(tribe_cond, target_cond, range, piece, compare)
		{
			
		}

		public override bool CanInvoke(ISkill skill, ModelVisitor mVisitor, RoutingVisitor visitor, bool calledAsGroupElement = false)
		{
			if (_target_cond == SkillTarget.UNKNOWN)
			{
				Debug.LogWarning("unknown target. check parameter has 'target : self | enemy'");
				return false;
			}

			// Unlike TribeCount, base.CanInvoke is never consulted, whatever calledAsGroupElement
			// is.
			return IsInRange(skill, mVisitor, visitor);
		}
	}
}
