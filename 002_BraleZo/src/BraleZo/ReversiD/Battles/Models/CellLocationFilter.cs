/*
 * Either passes every cell through or, for the filter string "around", keeps only the cells whose
 * location appears in Location.GetAround(center); skillRegion is not used.
 */
using BraleZo.ReversiD.Common;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace BraleZo.ReversiD.Battles.Models
{
    public class CellLocationFilter : ICellFilter
    {
        public CellLocationFilter(string filterstr)
        {
            // Any other string, including null or empty, gives false, so the filter becomes a
            // pass-through.
            this._around = !String.IsNullOrEmpty(filterstr) && filterstr == "around";
        }

        [JsonConstructor]
        public CellLocationFilter(bool around)
        {
            this._around = around;
        }

        [JsonProperty]
        readonly bool _around;

        public IEnumerable<ICell> Filter(IEnumerable<ICell> cells, ILocation center, Region skillRegion)
        {
            if (!this._around)
                return cells;

            var aroundLocs = Location.GetAround(center);
            return cells.Where((cell) => {
                return aroundLocs.Contains(cell.Location);
            });
        }
    }
}
