/*
 * Reads the result of selling evolution items: the gold before and after, and one result per entry
 * of the "evoitem" array. Each result holds an item id and its count before and after.
 */
using System.Collections.Generic;

using SimpleJSON;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;

namespace BraleZo.ReversiD.Main.Models {
    public class ImmutableEvolutioItemSaleResultModel : AppModel {

        protected List<EvolutionItemResult> mResultItems = null;

        public ImmutableEvolutioItemSaleResultModel(JSONNode node) {
            Gold = new ImmutableBeforeAfterModel<long>(node, "gold", 0L);
            mResultItems = new List<EvolutionItemResult>();
            JSONArray evolutionItemJSONArray = node["evoitem"].AsArray;
            foreach(JSONNode json in evolutionItemJSONArray) {
                var EvolutionItem = new EvolutionItemResult(json);
                mResultItems.Add(EvolutionItem);
            }
        }
        public ImmutableBeforeAfterModel<long> Gold { get; private set; }
        /// <summary>
        /// Returns the internal list itself, so changes made by callers show in the model.
        /// </summary>
        public List<EvolutionItemResult> ResultItems { get { return mResultItems; } }
    }

    public class EvolutionItemResult : AppModel {
        public EvolutionItemResult(JSONNode node) {
            // The id defaults to null when absent.
            Id = ParseJSONValue<string>(node, "evoitem_id", null);
            Count = new ImmutableBeforeAfterModel<int>(node, "count", 0);
        }
        public string Id { get; private set; }
        public ImmutableBeforeAfterModel<int> Count  { get; private set; }
    }
}
