/*
 * An immutable column and row pair with value equality against any ILocation, plus a helper that
 * lists the eight cells around a point.
 */
using System.Collections.Generic;

namespace BraleZo.ReversiD.Models
{
    public class Location : ILocation
    {
        public override string ToString()
        {
            return string.Format("[{0},{1}]", Col, Row);
        }

        public int Col
        {
            get;
            private set;
        }

        public int Row
        {
            get;
            private set;
        }

        public Location(int col, int row)
        {
            Col = col;
            Row = row;
        }

        /// <summary>
        /// Returns neighbours in reading order: the row above from left to right, then left and
        /// right, then the row below. Nothing is clipped, so (0,0) yields (-1,-1) and other
        /// coordinates that may lie off the board.
        /// </summary>
        public static IEnumerable<ILocation> GetAround(ILocation center)
        {
            int primaryCol = center.Col;
            int primaryRow = center.Row;
            var list = new List<ILocation>();
            list.Add(new Location(primaryCol - 1, primaryRow - 1));
            list.Add(new Location(primaryCol, primaryRow - 1));
            list.Add(new Location(primaryCol + 1, primaryRow - 1));
            list.Add(new Location(primaryCol - 1, primaryRow));
            list.Add(new Location(primaryCol + 1, primaryRow));
            list.Add(new Location(primaryCol - 1, primaryRow + 1));
            list.Add(new Location(primaryCol, primaryRow + 1));
            list.Add(new Location(primaryCol + 1, primaryRow + 1));
            return list;
        }

        /// <summary>
        /// Multiplies rather than adds, so (2,3) gives 17*25*26 = 11050; swapped coordinates share
        /// a hash, and Equals still tells them apart.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked {
                int hash = 17;
                hash = hash * (23 + this.Col);
                hash = hash * (23 + this.Row);
                return hash;
            }
        }

        public override bool Equals(object obj)
        {
            if (obj == null) {
                return false;
            }
            // Any ILocation implementation can match, compared on Col and Row alone.
            ILocation other = (obj as ILocation);
            if (other == null) {
                return false;
            }

            return (
                this.Col == other.Col &&
                this.Row == other.Row
            );
        }

    }
}
