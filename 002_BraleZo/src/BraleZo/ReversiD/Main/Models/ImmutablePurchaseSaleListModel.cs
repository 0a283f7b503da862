/*
 * Wraps the sale entries from a JSON array and answers whether anything, any VC item or any PACK
 * item can be bought at the current moment. Each query walks the list through this class's own
 * enumerator and asks each entry IsPurchasableNow, so the answers follow the clock at call time
 * rather than at parse time. A null array yields an empty list, and every query then returns false
 * or an empty result.
 */
using System.Collections.Generic;
using System.Collections;
using BraleZo.ReversiD.Models;
using SimpleJSON;
using UnityEngine;


namespace BraleZo.ReversiD.Main.Models
{
    /// <summary>
    /// セール情報リスト
    /// </summary>
    [System.Serializable]
    public class ImmutablePurchaseSaleListModel : AppModel, IEnumerable
    {
        protected List<ImmutablePurchaseSaleModel> mList;

        public ImmutablePurchaseSaleListModel(JSONArray node)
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

        public ImmutablePurchaseSaleModel this[int index]
        {
            get
            {
                return mList[index];
            }
        }

        public bool ExistPurchasableProductsNow()
        {
            // Returns at the first purchasable entry without looking at the rest.
            foreach (ImmutablePurchaseSaleModel item in this)
            {
                if (item.IsPurchasableNow())
                {
                    return true;
                }
            }
            return false;
        }

        public bool ExistPurchasableVCNow()
        {
            foreach (ImmutablePurchaseSaleModel item in this)
            {
                if (item.Type == SakashoProductType.VC && item.IsPurchasableNow())
                {
                    return true;
                }
            }
            return false;
        }

        public bool ExistPurchasableSpecialPackNow()
        {
            // Builds the full pack list only to count it. Special packs here are chosen by Type
            // PACK, not by the Label threshold used on product models.
            return GetPurchasableSpecialPacksNow().Count > 0;
        }

        public List<ImmutablePurchaseSaleModel> GetPurchasableSpecialPacksNow()
        {
            // A new list is returned on each call, so callers can change it without touching
            // mList.
            List<ImmutablePurchaseSaleModel> packList = new List<ImmutablePurchaseSaleModel>();
            foreach (ImmutablePurchaseSaleModel item in this)
            {
                if (item.Type == SakashoProductType.PACK && item.IsPurchasableNow())
                {
                    packList.Add(item);
                }
            }
            return packList;
        }

        public IEnumerator GetEnumerator()
        {
            return new ListEnumerator<ImmutablePurchaseSaleModel>(mList);
        }

        public override string ToString()
        {
            return string.Format("[ImmutablePurchaseSaleListModel: NumOfProducts={0}]", Count);
        }

        protected void Parse(JSONArray node)
        {
            mList = new List<ImmutablePurchaseSaleModel>();

            // mList is created before this check, so Count and the queries work on an empty list
            // when the array is null.
            if (node == null)
            {
                return;
            }

            foreach (JSONNode item in node)
            {
                mList.Add(new ImmutablePurchaseSaleModel(item));
            }
        }
    }
}
