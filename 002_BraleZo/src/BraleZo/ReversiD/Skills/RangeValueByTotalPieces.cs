/*
 * Computes a multiplier that moves linearly from max to min as the number of filled cells before
 * this turn's piece grows from 4 to 36.
 */
using System.Linq;
using BraleZo.ReversiD.Battles.Models;
using UnityEngine;

namespace BraleZo.ReversiD.Skills {
public class RangeValueByTotalPieces : AbstractCalcMethod {
	[Newtonsoft.Json.JsonProperty]
	private readonly float min;
	[Newtonsoft.Json.JsonProperty]
	private readonly float max;

    public RangeValueByTotalPieces( SimpleJSON.JSONNode param ) {
		if ( param == null ) {
			Debug.LogError( "param's not found." );
			return;
		}
		// If neither key is present, the nullable arithmetic stays null and the default applies.
		// For example, perdown_min 30 gives 0.7.
		min = SkillParamParser.Parse<float?>( "mlt_min", param, default(float?) ) ??
			  ( 1f - SkillParamParser.Parse<float?>( "perdown_min", param, default(float?) ) * 0.01f ) ??
		      0f;

		max = SkillParamParser.Parse<float?>( "mlt_max", param, default(float?) ) ??
			  ( 1f - SkillParamParser.Parse<float?>( "perdown_max", param, default(float?) ) * 0.01f ) ??
			  1f;

	}

	[Newtonsoft.Json.JsonConstructor]
	public RangeValueByTotalPieces( float min, float max ) {
		this.min = min;
		this.max = max;
	}

	public override float Value( ModelVisitor turnModel ) {
		int total = turnModel.FilledCell_BeforePutPiece.Count();
		// With min 0.5, max 1 and 20 filled cells, the result is 0.5 + 0.5 / 32 * 16 = 0.75.
		// Counts outside 4 to 36 extend the line past the bounds.
		return min + ( max - min ) / ( 36 - 4 ) * ( 36 - total );
	}
}
}
