/*
 * Holds two optional item-to-weight tables, one per star level, each read from an array of item
 * and value pairs. The string indexer picks a table by the name Star3 or Star2 and returns null
 * for any other key.
 */
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using SimpleJSON;
using System.Collections.Generic;

namespace BraleZo.ReversiD.Main.Models
{
    public class ImmutableGachaMixingItemModel : AppModel
    {
        public Dictionary<string, float> Star3Items { get; private set; }
        public Dictionary<string, float> Star2Items { get; private set; }

        public Dictionary<string, float> this[string key]
        {
            get
            {
                switch (key)
                {
                    case "Star3": return Star3Items;
                    case "Star2": return Star2Items;
                }
                return null;
            }
        }

        public ImmutableGachaMixingItemModel(JSONNode star3Node, JSONNode star2Node)
        {
            // A null node leaves that table null.
            if (star3Node != null) Star3Items = Parse(star3Node.AsArray);
            if (star2Node != null) Star2Items = Parse(star2Node.AsArray);
        }

        public static ImmutableGachaMixingItemModel CreateIfExists(JSONNode node)
        {
            if (node == null) return null;
            return new ImmutableGachaMixingItemModel(node["star3"], node["star2"]);
        }

        /// <summary>
        /// A repeated item name keeps its last value; an empty array returns null, so absent and
        /// empty look the same to callers.
        /// </summary>
        private static Dictionary<string, float> Parse(JSONArray jsonArray)
        {
            var dict = new Dictionary<string, float>();
            foreach (JSONNode item in jsonArray)
            {
                dict[item["item"].Value] = item["value"].AsFloat;
            }
            return dict.Count > 0 ? dict : null;
        }
    }
}
