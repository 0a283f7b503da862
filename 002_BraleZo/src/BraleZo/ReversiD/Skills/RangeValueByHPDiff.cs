/*
 * Computes a multiplier that moves linearly between a minimum and a maximum with the ratio of
 * current to total HP of one side. In lesser-HP mode the value rises as HP falls; in greater-HP
 * mode it rises as HP rises.
 */
using BraleZo.ReversiD.Battles.Models;
using BraleZo.ReversiD.Common;
using UnityEngine;

namespace BraleZo.ReversiD.Skills {
public class RangeValueByHPDiff : AbstractCalcMethod {

	[Newtonsoft.Json.JsonProperty]
	private readonly SkillTarget target;
	[Newtonsoft.Json.JsonProperty]
	private readonly HPDiffType hpdiff;
	[Newtonsoft.Json.JsonProperty]
	private readonly float min;
	[Newtonsoft.Json.JsonProperty]
	private readonly float max;

	public RangeValueByHPDiff( SimpleJSON.JSONNode param ) {
		var pr = param["param"];
		var va = param["var"];
		if ( pr == null && va == null ) {
			Debug.LogError( "param's not found." );
			return;
		}
		// The target is read only from "var" and means SELF when absent.
		target = va["target"] == null ? SkillTarget.SELF : (SkillTarget)ToEnum<SkillTarget>( "target", va );
		// Any hpdiff text containing "greater" selects greater-HP mode. Everything else, including
		// a missing key, selects lesser-HP mode.
		hpdiff = va["hpdiff"] != null && va["hpdiff"].ToString().Contains( "greater" ) ? HPDiffType.EFFECTIVE_WITH_GREATER_HP : HPDiffType.EFFECTIVE_WITH_LESSER_HP;
		// Each bound comes from an explicit multiplier, or else from 1 minus a percent reduction,
		// checking "param" before "var". For example, perdown_min 30 gives 0.7. The defaults are 0
		// for min and 1 for max.
		min = pr["mlt_min"] != null ? pr["mlt_min"].AsFloat : va["mlt_min"] != null ? va["mlt_min"].AsFloat : pr["perdown_min"] != null ? 1.0f - pr["perdown_min"].AsFloat * 0.01f : va["perdown_min"] != null ? 1.0f - va["perdown_min"].AsFloat * 0.01f : 0;
		max = pr["mlt_max"] != null ? pr["mlt_max"].AsFloat : va["mlt_max"] != null ? va["mlt_max"].AsFloat : pr["perdown_max"] != null ? 1.0f - pr["perdown_max"].AsFloat * 0.01f : va["perdown_max"] != null ? 1.0f - va["perdown_max"].AsFloat * 0.01f : 1;
	}

	[Newtonsoft.Json.JsonConstructor]
	public RangeValueByHPDiff( SkillTarget target, HPDiffType hpdiff, float min, float max ) {
		this.target = target;
		this.hpdiff = hpdiff;
		this.min = min;
		this.max = max;
	}

	public override float Value( ModelVisitor turnModel ) {
		// Only ENEMY reads the opponent's HP. Every other target reads the own side's HP.
		var total = target == SkillTarget.ENEMY ? turnModel.Opponent_TotalHP : turnModel.Self_TotalHP;
		var current = target == SkillTarget.ENEMY ? turnModel.Opponent_CurrentHP : turnModel.Self_CurrentHP;
		// Lesser-HP mode gives min at full HP and max at zero HP. With min 0.7, max 1 and half HP,
		// both modes give 0.85.
		return hpdiff == HPDiffType.EFFECTIVE_WITH_LESSER_HP
		       	? max - ( max - min ) * ( current / total )
		       	: min + ( max - min ) * ( current / total );
	}
}
}
