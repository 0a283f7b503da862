/*
 * Holds the cards offered by one shop type, parsed from the "card" array of a JSON node. Cards are
 * exposed by index, by enumeration, and as the subset purchasable at a given time.
 */
using System.Collections;
using System.Collections.Generic;

using SimpleJSON;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;

namespace BraleZo.ReversiD.Main.Models {
    public class ImmutableShopCardListModel : AppModel, IEnumerable {

        protected List<IShopCard> mList = new List<IShopCard>();

        public ImmutableShopCardListModel(ShopType shopType, JSONNode node) {
            TargetShopType = shopType;
            Parse(node);
        }


        public ShopType TargetShopType { get; private set; }
        public bool Exist { get { return Count > 0; } }
        public int Count { get { return mList.Count; } }

        public IShopItem this[int index] { get { return mList[index]; } }


        public IEnumerator GetEnumerator() {
            return new ListEnumerator<IShopCard>(mList);
        }

        /// <summary>
        /// Each item that passes Purchasable at the given time has UpdateSaleInfo called before it
        /// is added; items that fail are not touched. The returned list is new but holds the same
        /// item objects.
        /// </summary>
        public List<IShopCard> GetPurchasableList(double unixtime) {
            var restulList = new List<IShopCard>();
            foreach (var item in mList) {
                if (item.Purchasable(unixtime)) {
                    item.UpdateSaleInfo();
                    restulList.Add(item);
                }
            }
            return restulList;
        }

        protected virtual void Parse(JSONNode node) {
            // A null node leaves the list empty, so Exist is false.
            if (node == null) {
                return;
            }
            JSONArray cardArray = node["card"].AsArray;
            foreach (JSONNode json in cardArray) {
                mList.Add(new ImmutableShopItemCardModel(json));
            }
        }
    }
}
