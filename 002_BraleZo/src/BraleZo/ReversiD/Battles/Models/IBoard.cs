using UnityEngine;
using System.Collections.Generic;
using BraleZo.ReversiD.Common;

namespace BraleZo.ReversiD.Battles.Models
{
    public interface IBoard
    {
        IEnumerable<ICell> AllCells { get; }
        IEnumerable<ICell> FilledCells { get; }

        ICell GetCellByLocation(ILocation location);
        /// <summary>
        /// Returns an int count of matches around the location, not the cells themselves.
        /// </summary>
        int DetectAroundCellWithCondition(ILocation location, Region region, Tribe tribe);
        bool HasPuttableCell(Region region);
        List<ICell> PuttableCells(Region region);
		/// <summary>
		/// Takes col and row as separate ints, unlike GetCellByLocation, which takes an ILocation.
		/// </summary>
		IFlipLines TestPuttingPiece(Region region, int col, int row);
		List<ICell> GetRegionCells(Region region);
		/// <summary>
		/// そのリージョンに適用された盤面を占拠してるかどうかを返す
		/// </summary>
		/// <returns><c>true</c>, if occupation was completeed, <c>false</c> otherwise.</returns>
		/// <param name="region">Region.</param>
		bool CompleteOccupation(Region region);
		/// <value><c>true</c> if this instance has preset character indexes; otherwise, <c>false</c>.</value>
		bool HasPresetCharacterIndexes { get; }
    }
}
