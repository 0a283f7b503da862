/*
 * Wraps one CellKind parsed from a filter string and keeps only the cells whose IsMatch accepts
 * that kind for the acting skill's region; the center location is not used.
 */
using BraleZo.ReversiD.Common;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;

namespace BraleZo.ReversiD.Battles.Models
{
    public class CellKindFilter : ICellFilter
    {
        public CellKindFilter(string filterstr)
        {
            this._cellKind = new CellKind(filterstr);
        }

        [JsonConstructor]
        public CellKindFilter(CellKind cellKind)
        {
            this._cellKind = cellKind;
        }

        [JsonProperty]
        readonly CellKind _cellKind;

        public IEnumerable<ICell> Filter(IEnumerable<ICell> cells, ILocation center, Region skillRegion)
        {
            // The Where is lazy, so IsMatch runs only when the caller enumerates the result.
            return cells.Where((cell) => { return cell.IsMatch(this._cellKind, skillRegion); });
        }
    }
}
