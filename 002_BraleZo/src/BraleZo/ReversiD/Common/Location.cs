/*
 * Holds a column/row grid coordinate that implements ILocation. Col and Row are only assigned in
 * the constructor. Equality is by value against any ILocation, and a static helper lists the eight
 * cells around a given cell.
 */
using System.Collections.Generic;
using BraleZo.ReversiD.Common;

namespace BraleZo.ReversiD.Common
{
	public class Location : ILocation
    {
        public Location(int col, int row)
        {
            this.Col = col;
            this.Row = row;
        }

        /// <summary>
        /// Returns the eight neighbours in row-major order, top row first and the centre skipped.
        /// There is no bounds check, so the result can hold negative or off-board coordinates; for
        /// example, centre [0,0] yields [-1,-1] first.
        /// </summary>
        public static IEnumerable<ILocation> GetAround(ILocation center)
        {
            var c = center.Col;
            var r = center.Row;
            return new List<ILocation>() {
                new Location(c - 1, r - 1),
                new Location(c,     r - 1),
                new Location(c + 1, r - 1),

                new Location(c - 1, r),
                new Location(c + 1, r),

                new Location(c - 1, r + 1),
                new Location(c,     r + 1),
                new Location(c + 1, r + 1),
            };
        }

        public int Col { get; private set; }
        public int Row { get; private set; }

		public override string ToString()
		{
			return string.Format ("[{0},{1}]", this.Col, this.Row);
		}

		/// <summary>
		/// Multiplies rather than adds, so [1,2] hashes to 17*24*25 = 10200. Equal coordinates
		/// always give equal hashes, which keeps it consistent with Equals.
		/// </summary>
		public override int GetHashCode()
		{
			int hash = 17;
			hash = hash * (23 + this.Col);
			hash = hash * (23 + this.Row);

			return hash;
		}

		/// <summary>
		/// Compares only Col and Row, so a Location equals any other ILocation with the same
		/// coordinates, whatever its concrete type.
		/// </summary>
		public override bool Equals (object obj)
		{
			if(obj == null)
				return false;

			ILocation loc = obj as ILocation;
			if(loc == null)
				return false;

			return this.Col == loc.Col && this.Row == loc.Row;
		}
    }
}
