/*
 * Gathers the flip lines that radiate from one head cell, the cell a piece was put on. The head is
 * set through RegisterHead, lines are added or inserted, and the group is then read as a whole:
 * Flips joins every line's Cells, Tails lists each line's end cell, and AllCells puts the head
 * first, then each line's cells with its tail. The group's Region follows the head and is UNKNOWN
 * until a head is registered.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using BraleZo.ReversiD.Common;

namespace BraleZo.ReversiD.Models
{
	public class FlipLineList : IFlipLines
	{
		public FlipLineList()
		{
			Lines = new List<FlipLine>();
		}

		public override string ToString()
		{
			string s = string.Format("FlipLineList[Head:{0},{1} {2}]",
				(Head != null) ? Head.Col.ToString() : string.Empty,
				(Head != null) ? Head.Row.ToString() : string.Empty,
				(Head != null) ? Head.CardID : string.Empty
			);
			foreach (FlipLine line in Lines)
			{
				s += line;
			}
			return s;
		}

		public List<FlipLine> Lines { get; private set; }

		public FlipLine this[int i]
		{
			get { return Lines[i]; }
		}

		// parent

		public ICell Head { get; private set; } // i.e., putted cell

		public void RegisterHead(ICell head)
		{
			// A head with an UNKNOWN region is refused, since the group's Region is read from the
			// head.
			if (head.Region == Region.UNKNOWN)
				throw new System.Exception("can't register the head since the region is unknown.");

			Head = head;
		}

		// children

		public IEnumerable<ICell> Tails
		{
			// A line without a Tail yields null here.
			get { return Lines.Select(line => line.Tail); }
		}

		// family properties

		public Region Region
		{
			get { return (Head != null) ? Head.Region : Region.UNKNOWN; }
		}

		public bool IsEmpty
		{
			get { return Lines.Count == 0; }
		}

		public bool HasTrap
		{
			get { return false; }
		}

		public void Insert(FlipLine line)
		{
			Lines.Insert(0, line);
		}

		public void Add(FlipLine line)
		{
			Lines.Add(line);
		}

		// IEnumerable

		public IEnumerator GetEnumerator()
		{
			return Lines.GetEnumerator();
		}

		public void Sort(Region region)
		{
			if (Lines == null) { return; }

			if (Lines.Count == 1) { return; }

			// Sorting is skipped when no line holds a figure of the region, since every comparison
			// would then return 0.
			bool hasFigure = false;
			foreach (var line in Lines)
			{
				hasFigure = hasFigure || line.ContainesFigure(region);
			}
			if (!hasFigure) { return; }

			// Lines holding a figure of the region move to the front; List.Sort is not stable, so
			// order within each group may change.
			Lines.Sort(new FlipLineComparer(region));
		}

		public List<ICell> Flips
		{
			get
			{
				List<ICell> flips = new List<ICell>();
				foreach (var line in Lines)
				{
					flips.AddRange(line.Cells);
				}
				return flips;
			}
		}

		public List<ICell> AllCells
		{
			get
			{
				List<ICell> cells = new List<ICell>();
				if (Head != null) cells.Add(Head);
				foreach (var line in Lines)
				{
					cells.AddRange(line.AllCells);
				}
				return cells;
			}
		}

		public ICell GetCell(int col, int row)
		{
			// Returns the first cell at (col, row) in head-then-lines order, or null if there is
			// none.
			return AllCells.FirstOrDefault(cell => cell.Col == col && cell.Row == row);
		}
	}

	class FlipLineComparer : IComparer<FlipLine>
	{
		private Region region;

		public FlipLineComparer(Region region)
		{
			this.region = region;
		}

		public int Compare(FlipLine a, FlipLine b)
		{
			bool aa = a.ContainesFigure(region);
			bool bb = b.ContainesFigure(region);
			// A line with a figure sorts before one without; e.g. aa true and bb false give -1.
			return aa == bb ? 0 : aa ? -1 : 1;
		}
	}
}
