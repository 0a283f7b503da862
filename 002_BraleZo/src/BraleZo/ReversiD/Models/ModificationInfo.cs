/*
 * Plain struct recording one cell change. Its public fields are copied whenever the struct is
 * passed or assigned.
 */
using BraleZo.ReversiD.Common;

namespace BraleZo.ReversiD.Models
{
    public struct ModificationInfo
    {
        public ICell cell;
        public Tribe tribe;
        public SpecialCellType special;
        public Region owner;
        public bool toEmpty;
    }
}
