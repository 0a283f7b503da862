/*
 * Selects up to a set number of skills from a given list. The shared skill filter runs against the
 * turn's flip lines, trap combo state, clock bomb flag and summon info. The result is then limited
 * to the acting skill's own side, the other side or both, and ordered by unique id before the
 * first ones are taken.
 */
using System.Collections.Generic;
using System.Linq;
using BraleZo.ReversiD.Battles.Models;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Utils;
using UnityEngine;

namespace BraleZo.ReversiD.Skills {

public class FetchSkills : AbstractCalcMethod {

	[Newtonsoft.Json.JsonProperty]
	private readonly SkillFilter _skillFilter;
	[Newtonsoft.Json.JsonProperty]
	private readonly int _amount;
	[Newtonsoft.Json.JsonProperty]
	private readonly SkillTarget _target;

	public FetchSkills( SimpleJSON.JSONNode param ) {
		if ( param == null ) {
			Debug.LogError( "param's not found." );
			return;
		}
		var pr = param["param"];
		var va = param["var"];
		// The count is read only from "param" and defaults to 1. The side is read only from "var"
		// and defaults to SELF.
		_amount = pr["absl"] == null ? 1 : (int)pr["absl"].AsFloat;
		_target = va["target"] ==
				  null ? SkillTarget.SELF : (SkillTarget)AbstractCalcMethod.StringToEnum<SkillTarget>( (string)va["target"] );
		// The skill filter parses the whole node itself.
		_skillFilter = new SkillFilter( param );
	}

	[Newtonsoft.Json.JsonConstructor]
	public FetchSkills( SkillFilter skillFilter, int amount, SkillTarget target ) {
		_skillFilter = skillFilter;
		_amount = amount;
		_target = target;
	}

	[Newtonsoft.Json.JsonIgnore]
	public SkillFilter SkillFilter { get { return _skillFilter; } }

	public override List<ISkill> Value( ModelVisitor turnModel, ISkill skill, List<ISkill> targetSkills ) {
		// Any target other than SELF uses the opposite side of the skill's region. BOTH then skips
		// the region check entirely.
		var targetRegion = _target == SkillTarget.SELF ? skill.Region : BattleUtils.InvertRegion( skill.Region );

		// Ordering by unique id keeps the pick stable for the same input. For example, an amount
		// of 2 takes the two lowest ids that pass.
		IOrderedEnumerable<ISkill> filterd = _skillFilter.Filter( targetSkills, turnModel.FLines,
		                            turnModel.TrapComboStatusManager,
		                            turnModel.IsClockBombTraverse,
		                            turnModel.SummonInfos ).Where( s => _target == SkillTarget.BOTH || s.Region == targetRegion ).OrderBy( s => s.UqId );
		int size = filterd.Count();
		int isize = Mathf.Min( _amount, size );
		return Enumerable.Range( 0, isize ).Select( i => filterd.ElementAt( i ) ).ToList();
	}
}
}
