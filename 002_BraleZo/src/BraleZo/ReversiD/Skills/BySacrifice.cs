/*
 * Turns a percentage setting into an amount proportional to the turn's sacrifice value. The
 * percentage comes either from the skill JSON or from a serialized value.
 */
using BraleZo.ReversiD.Battles.Models;
using BraleZo.ReversiD.Common;
using UnityEngine;

namespace BraleZo.ReversiD.Skills {
public class BySacrifice : AbstractCalcMethod {
	[Newtonsoft.Json.JsonProperty]
	private readonly float _per;

	public BySacrifice( SimpleJSON.JSONNode param ) {
		if ( param == null ) {
			Debug.LogError( "param's not found." );
			return;
		}
		var va = param["var"];
		var pr = param["param"];
		// The percentage is read from "param" first, then from "var", and defaults to 100. It is
		// truncated to a whole number.
		_per = pr["per"] != null ? (int)pr["per"].AsFloat : va["per"] != null ? (int)va["per"].AsFloat : 100;
	}

	[Newtonsoft.Json.JsonConstructor]
	public BySacrifice( float per ) {
		_per = per;
	}

	public override float Value( ModelVisitor turnModel ) {
		// For example, per 50 with a sacrifice of 8 gives 4.
		return _per * turnModel.Sacrifice * 0.01f;
	}
}
}
