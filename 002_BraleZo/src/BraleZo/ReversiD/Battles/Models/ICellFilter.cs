/*
 * Contract that narrows a cell sequence, given a center location and a skill region.
 */
using System.Collections.Generic;
using BraleZo.ReversiD.Common;

namespace BraleZo.ReversiD.Battles.Models {
	public interface ICellFilter {
		IEnumerable<ICell> Filter(IEnumerable<ICell> cells, ILocation center, Region skillRegion);
	}
}
