/*
 * Holds one straight run of board cells in a fixed direction: Cells collects the run, Tail is a
 * separate end cell kept outside Cells, and each step is clamped to -1, 0 or 1.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using BraleZo.ReversiD.Common;
using System.Collections;

namespace BraleZo.ReversiD.Models
{
	public class FlipLine
	{
		public FlipLine(int dx = 0, int dy = 0)
		{
			Cells = new List<ICell>();
			// Any step larger than one becomes a unit step; e.g. dx = 3, dy = -2 gives Dx 1, Dy -1
			// and direction (1, 0, 1).
			if (dx < -1) dx = -1;
			else if (dx > 1) dx = 1;
			if (dy < -1) dy = -1;
			else if (dy > 1) dy = 1;
			this.Dx = dx;
			this.Dy = dy;
			this.direction = new Vector3(dx, 0, -dy);
		}

		public override string ToString()
		{
			return String.Empty;
		}

		public bool ContainesFigure(Region region)
		{
			foreach (var cell in Cells)
			{
				// Only Cells are checked here; Tail is not.
				if (cell.Region == region && cell.CardID != null && cell.CardID != string.Empty)
					return true;
			}
			return false;
		}

		public IEnumerator GetEnumerator()
		{
			return Cells.GetEnumerator();
		}

		// properties

		public bool IsEmpty
		{
			get { return Cells.Count == 0; }
		}

		public void Add(ICell cell)
		{
			Cells.Add(cell);
		}

		public void Insert(ICell cell)
		{
			this.Cells.Insert(0, cell);
		}
		private Vector3 direction = Vector3.zero;
		public Vector3 Direction
		{
			// Diagonals are scaled to length 1, e.g. (1, 0, 1) becomes about (0.707, 0, 0.707).
			get { return Vector3.ClampMagnitude(this.direction, 1f); }
		}
		public List<ICell> AllCells
		{
			get
			{
				// A new list is built, so changing it leaves Cells untouched; Tail goes last.
				List<ICell> cells = new List<ICell>(this.Cells);
				if (Tail != null) cells.Add(Tail);
				return cells;
			}
		}
		public bool Contains(ICell cell)
		{
			return this.Cells.Contains(cell);
		}
		public ICell Tail { get; set; }
		public int Dx { get; private set; }
		public int Dy { get; private set; }
		public List<ICell> Cells { get; internal set; }
	}
}
