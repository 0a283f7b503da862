/*
 * Builds a skill's cell filters from a JSON string. Without a "var" object it returns an empty
 * list; otherwise it returns a location filter from "pick" followed by a kind filter from
 * "cell_from".
 */
using System.Collections.Generic;
using SimpleJSON;

namespace BraleZo.ReversiD.Models
{
    public static class CellFilterFactory
    {
        public static List<ICellFilter> Create(string param)
        {
            var json = JSON.Parse(param);
            var varNode = json["var"];

            if (varNode == null)
            {
                // フィルタが指定されてない
                return new List<ICellFilter>();
            }

            var filters = new List<ICellFilter>
                          {
                              new CellLocationFilter(varNode["pick"].Value),
                              new CellKindFilter(varNode["cell_from"].Value)
                          };

            return filters;
        }
    }
}
