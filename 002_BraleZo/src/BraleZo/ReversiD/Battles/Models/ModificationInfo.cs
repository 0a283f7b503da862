/*
 * Value-type bundle of a cell, tribe, special type, owner and empty flag; assigning it makes a
 * copy, so edits to the copy do not reach the source.
 */
using UnityEngine;
using BraleZo.ReversiD.Common;

namespace BraleZo.ReversiD.Battles.Models {
	public struct ModificationInfo {
		public ICell cell;
		public Tribe tribe;
		public SpecialCellType special;
		public Region owner;
		public bool toEmpty;
	}
}
