/*
 * Wraps a JSON array of BWMatch results as a list that can be indexed and enumerated, building one
 * result model per array item.
 */
using System.Collections;
using System.Collections.Generic;
using BraleZo.ReversiD.Models;
using SimpleJSON;

namespace BraleZo.ReversiD.Main.Models
{
    /// <summary>
    /// BWマッチ　戦績結果モデルのリスト
    /// </summary>
    public class ImmutableBWMatchResultListModel : AppModel, IEnumerable
    {
        List<ImmutableBWMatchResultModel> mList = new List<ImmutableBWMatchResultModel>();

        public ImmutableBWMatchResultListModel(JSONNode node)
        {
            // A null node leaves the list empty instead of failing.
            if (node == null)
            {
                return;
            }
            Parse(node.AsArray);
        }

        public IEnumerator GetEnumerator()
        {
            return new ListEnumerator<ImmutableBWMatchResultModel>(mList);
        }

        private void Parse(JSONArray ary)
        {
            if (ary == null)
            {
                return;
            }

            foreach (JSONNode item in ary)
            {
                mList.Add(new ImmutableBWMatchResultModel(item));
            }
        }

        /// <summary>
        /// Number of parsed results. The indexer throws for indexes outside 0 to ResultCount - 1.
        /// </summary>
        public int ResultCount { get { return mList.Count; } }

        public ImmutableBWMatchResultModel this[int index]
        {
            get { return mList[index]; }
        }
    }
}
