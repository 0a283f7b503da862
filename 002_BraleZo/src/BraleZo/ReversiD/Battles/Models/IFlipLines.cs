/*
 * Groups the cells of a flip: a head cell set by RegisterHead, tail cells, flipped cells, all
 * cells, the lines and a trap flag.
 */
using System.Collections.Generic;

namespace BraleZo.ReversiD.Battles.Models {
	public interface IFlipLines {
		bool HasTrap { get;}
		List<ICell> Flips { get;}
		ICell Head { get;}
		IEnumerable<ICell> Tails { get;}
		bool IsEmpty { get;}
		List<ICell> AllCells { get;}
		List<FlipLine> Lines { get;}

		void RegisterHead(ICell head);
	}
}
