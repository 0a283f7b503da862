/*
 * Restricts cells to those around a center location when the filter string is exactly "around".
 * Any other value, including null or empty, makes a filter that returns the input unchanged.
 */
using System.Collections.Generic;
using UniLinq;
using BraleZo.ReversiD.Common;
using Newtonsoft.Json;

namespace BraleZo.ReversiD.Models
{
    public class CellLocationFilter : ICellFilter
    {
        [JsonProperty]
        private readonly bool _around;

        public CellLocationFilter(string filterstr)
        {
            _around = !string.IsNullOrEmpty(filterstr) && filterstr == "around";
        }

        [JsonConstructor]
        public CellLocationFilter(bool around)
        {
            _around = around;
        }

        public IEnumerable<ICell> Filter(IEnumerable<ICell> cells, ILocation center, Region skillRegion)
        {
            if (!_around)
            {
                return cells;
            }

            var aroundLocs = Location.GetAround(center);
            // Keeps the cells whose location is among those Location.GetAround returns for center.
            return cells.Where(cell => CellLocation.Contains(aroundLocs, cell.Location));
        }
    }
}
