/*
 * Narrows a cell sequence relative to a center location and a skill's region.
 */
using System.Collections.Generic;
using BraleZo.ReversiD.Common;

namespace BraleZo.ReversiD.Models
{
    public interface ICellFilter
    {
        IEnumerable<ICell> Filter(IEnumerable<ICell> cells,ILocation center, Region skillRegion);
    }
}
