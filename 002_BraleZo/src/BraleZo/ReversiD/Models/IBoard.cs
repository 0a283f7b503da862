/*
 * Read model of the board: all cells and filled cells, lookup by location, and per-region queries
 * for placeable cells, owned cells and full occupation.
 */
using System.Collections.Generic;
using BraleZo.ReversiD.Common;

namespace BraleZo.ReversiD.Models
{
    public interface IBoard
    {
        IEnumerable<ICell> AllCells { get; }

        IEnumerable<ICell> FilledCells { get; }

        ICell GetCellByLocation(ILocation location);

        int DetectAroundCellWithCondition(ILocation location, Region region, Tribe tribe);

        bool HasPuttableCell(Region region);

        List<ICell> PuttableCells(Region region);

        /// <summary>
        /// Returns the flip lines that a placement by the region at this column and row would
        /// produce.
        /// </summary>
        IFlipLines TestPuttingPiece(Region region, int col, int row);

        List<ICell> GetRegionCells(Region region);

        bool CompleteOccupation(Region region);

        bool HasPresetCharacterIndexes
        {
            get;
        }
    }
}
