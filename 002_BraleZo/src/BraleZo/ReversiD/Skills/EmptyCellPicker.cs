/*
 * Chooses up to a fixed number of cells. The candidate cells are narrowed by each filter in turn
 * and shuffled with a seeded random generator when a seed is given. The first ones are then
 * returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BraleZo.ReversiD.Battles.Models;
using BraleZo.ReversiD.Common;
using UnityEngine;

namespace BraleZo.ReversiD.Skills {
public class EmptyCellPicker : AbstractCalcMethod {
	[Newtonsoft.Json.JsonProperty]
	private readonly int _amount;

	public EmptyCellPicker( SimpleJSON.JSONNode param ) {
		if ( param == null ) {
			Debug.LogError( "param's not found." );
			return;
		}
		var va = param["var"];
		var pr = param["param"];
		// The count comes from "absl" under "param", then under "var", and defaults to 1.
		_amount = pr["absl"] != null ? (int)pr["absl"].AsFloat : va["absl"] != null ? (int)va["absl"].AsFloat : 1;
	}

	[Newtonsoft.Json.JsonConstructor]
	public EmptyCellPicker( int amount ) {
		_amount = amount;
	}

	public override IEnumerable<ICell> Value( IEnumerable<ICell> cells,
	                                          IEnumerable<ICellFilter> filters,
	                                          ILocation     center,
	                                          Region        skillRegion,
	                                          RandomSeed    seed ) {
		// With no filters, the input is returned as it is, without the count limit.
		if ( filters == null ) {
			return cells;
		}
		var filterd = cells;
		// Each filter receives the previous filter's output, so the order of the filters changes
		// the result.
		filters.ToList().ForEach( filter =>
			                          filterd = filter.Filter( filterd, center, skillRegion ) );
		if ( seed != null ) {
			// The same seed and input give the same order. Without a seed, the input order is
			// kept.
			var rand = new System.Random( seed.Seed );
			filterd = filterd.OrderBy( i => rand.Next() ).ToList();
		} else {
			filterd = filterd.ToList();
		}
		int size = filterd.Count();
		// For example, an amount of 3 with only 2 cells left returns both cells.
		int isize = Mathf.Min( _amount, size );
		return Enumerable.Range( 0, isize ).Select( i => filterd.ElementAt( i ) );
	}
}
}
