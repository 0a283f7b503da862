/*
 * Builds a list of product models from a JSON array and keeps them ordered by price for indexed
 * access and enumeration. Parse runs once from the constructor, and Count, the indexer and
 * GetEnumerator all read the sorted list it leaves.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using BraleZo.ReversiD.Models;
using SimpleJSON;

namespace BraleZo.ReversiD.Main.Models
{
    /// <summary>
    /// プロダクトリスト
    /// </summary>
    [System.Serializable]
    public class ImmutablePurchaseProductListModel : AppModel, IEnumerable
    {
        protected List<MutablePurchaseProductModel> mList;

        public ImmutablePurchaseProductListModel(JSONArray node)
        {
            Parse(node);
        }

        public int Count
        {
            get
            {
                return mList.Count;
            }
        }

        /// <summary>
        /// Entries are returned as ImmutablePurchaseProductModel, and an index outside 0..Count-1
        /// throws from List&lt;T&gt;.
        /// </summary>
        public ImmutablePurchaseProductModel this[int index]
        {
            get
            {
                return mList[index];
            }
        }

        public IEnumerator GetEnumerator()
        {
            return new ListEnumerator<MutablePurchaseProductModel>(mList);
        }

        public override string ToString()
        {
            return string.Format("[ImmutablePurchaseProductListModel: NumOfProducts={0}]", Count);
        }

        protected void Parse(JSONArray node)
        {
            mList = new List<MutablePurchaseProductModel>();

            foreach (JSONNode item in node)
            {
                mList.Add(new MutablePurchaseProductModel(item));
            }

            {   // Copy.
                IOrderedEnumerable<MutablePurchaseProductModel> list = null;

                // OrderBy is a stable ascending sort, so prices 480, 120, 120 come out as 120,
                // 120, 480 with the two 120s kept in input order. ToList then replaces mList with
                // a new list.
                list = mList.OrderBy(p => p.Price);

                mList = list.ToList<MutablePurchaseProductModel>();
            }
        }
    }
}
