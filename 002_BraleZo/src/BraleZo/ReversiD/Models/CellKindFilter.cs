/*
 * Keeps only cells that match one CellKind, given as a kind string or restored from JSON; the
 * center location is not used.
 */
using System.Collections.Generic;
using UniLinq;
using BraleZo.ReversiD.Common;
using Newtonsoft.Json;

namespace BraleZo.ReversiD.Models
{
    public class CellKindFilter : ICellFilter
    {
        [JsonProperty]
        private readonly CellKind _cellKind;

        public CellKindFilter(string filterstr)
        {
            _cellKind = new CellKind(filterstr);
        }

        [JsonConstructor]
        public CellKindFilter(CellKind cellKind)
        {
            _cellKind = cellKind;
        }

        public IEnumerable<ICell> Filter(IEnumerable<ICell> cells, ILocation center, Region skillRegion)
        {
            // Each cell's IsMatch decides the match, using skillRegion for own and enemy kinds.
            return cells.Where(cell => cell.IsMatch(_cellKind, skillRegion));
        }
    }
}
