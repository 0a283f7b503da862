/*
 * Produces a bonus that grows by a fixed step every two turns. Growth is counted from the turn of
 * the skill's first evaluation, which records the starting turn.
 */
using BraleZo.ReversiD.Battles.Models;
using UnityEngine;

namespace BraleZo.ReversiD.Skills {
public class GrowingByTurn : AbstractCalcMethod {
	[Newtonsoft.Json.JsonProperty]
	private readonly float _append;
	[Newtonsoft.Json.JsonProperty]
	private int _startTurn;

	public GrowingByTurn( SimpleJSON.JSONNode param ) {
		if ( param == null ) {
			Debug.LogError( "param's not found." );
			return;
		}
		var va = param["var"];
		var pr = param["param"];
		// The step is truncated to a whole number and defaults to 0.
		_append = pr["append"] != null ? (int)pr["append"].AsFloat : va["append"] != null ? (int)va["append"].AsFloat : 0;
	}

	[Newtonsoft.Json.JsonConstructor]
	public GrowingByTurn( int startTurn, float append ) {
		_startTurn = startTurn;
		_append = append;
	}

	public override float Value( ModelVisitor turnModel ) {
		if ( _startTurn == 0 ) {
			_startTurn = turnModel.TurnCount;
			return 0;
		}
		return _append * ( GetLevel( turnModel ) - 1 );
	}

	private int GetLevel( ModelVisitor mVisitor ) {
		return GetLevel( mVisitor.TurnCount );
	}

	public int GetLevel( int turnCount ) {
		if ( _startTurn == 0 ) {
			return 1;
		}
		int diff = turnCount - _startTurn;
		// For example, start turn 5 and turn 9 give a difference of 4 and level 3, so Value
		// returns append times 2.
		int level = diff / 2 + 1;
		return level;
	}
}
}
