/*
 * Parses a JSON parameter string and builds cell filters from its "var" object: one location
 * filter and one kind filter, or none when that object is absent.
 */
namespace BraleZo.ReversiD.Battles.Models
{
    using System.Collections.Generic;
    using SimpleJSON;

    /// <summary>
    /// Cell filter factory.
    /// </summary>
    public static class CellFilterFactory
    {
        /// <summary>
        /// Create the specified param.
        /// </summary>
        /// <param name="param">Parameter.</param>
        /// <returns>filter.</returns>
        public static List<ICellFilter> Create(string param)
        {
            JSONNode json = JSON.Parse(param);
            JSONNode filter = json["var"];

            // A missing "var" object gives an empty list, not null.
            if(filter == null)
            {
                return new List<ICellFilter>();
            }

            var list = new List<ICellFilter>();

            // The location filter reads "pick" and is added before the kind filter, which reads
            // "cell_from".
            list.Add(new CellLocationFilter(filter["pick"].Value));
            list.Add(new CellKindFilter(filter["cell_from"].Value));

            return list;
        }
    }
}
