/*
 * Result of testing a placement: a head cell, tail cells, the lines and cells to flip, and a trap
 * flag.
 */
using System.Collections.Generic;

namespace BraleZo.ReversiD.Models
{
    public interface IFlipLines
    {
        bool HasTrap { get; }

        List<ICell> Flips { get; }

        ICell Head { get; }

        IEnumerable<ICell> Tails { get ; }

        bool IsEmpty { get; }

        List<ICell> AllCells { get; }

        List<FlipLine> Lines { get; }

        void RegisterHead(ICell head);
    }
}
