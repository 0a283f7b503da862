/*
 * Turns a resolved percentage setting into a multiplier above 1 by adding it to 1.
 */
using System.Linq;
using BraleZo.ReversiD.Battles.Models;
using BraleZo.ReversiD.Utils;

namespace BraleZo.ReversiD.Skills {
public class PercentUp : AbstractCalcMethod {
	[Newtonsoft.Json.JsonProperty]
	private readonly float value;

	public PercentUp( SimpleJSON.JSONNode param ) {
		var pr = param["param"] as SimpleJSON.JSONArray;
		// When "param" is an array, its first child carrying "absl" is resolved; otherwise the
		// whole "param" node is resolved.
		value = pr != null ? BattleUtils.ResolveParam_ForCalcMethod( pr.Childs.FirstOrDefault( child => child["absl"] != null ) ) : BattleUtils.ResolveParam_ForCalcMethod( param["param"] );
	}

	[Newtonsoft.Json.JsonConstructor]
	public PercentUp( float value ) {
		this.value = value;
	}

	public override float Value( ModelVisitor turnModel ) {
		// For example, a value of 0.2 gives 1.2.
		return 1f + value;
	}
}
}
