/*
 * Parses each entry of "event" twice: once into an unchanging ImmutableShopItemEventModel in
 * OriginEventList, and once into a MutableShopItemEventModel in PurchasableEventList.
 * UpdatePurchasableList narrows the mutable list to the events purchasable at a given time. Along
 * the way it marks the just-bought event as purchased and refreshes every remaining event's sale
 * cache.
 */
using System.Collections.Generic;

using BraleZo.ReversiD.Models;

using SimpleJSON;

namespace BraleZo.ReversiD.Main.Models
{
	public class MutablePurchasableEventListModel : AppModel
	{
		public List<ImmutableShopItemEventModel> OriginEventList = new List<ImmutableShopItemEventModel> ();
		public List<MutableShopItemEventModel> PurchasableEventList = new List<MutableShopItemEventModel> ();

		public MutablePurchasableEventListModel(JSONNode node){
			Parse (node);
		}
		private void Parse(JSONNode node) {
			if (ValidateJSONValue (node, "event")) {
				var eventList = node ["event"].AsArray;
				foreach (JSONNode eventItemNode in eventList) {
					var originEvent = new ImmutableShopItemEventModel (eventItemNode);
					OriginEventList.Add (originEvent);
					var purchasableEvent = new MutableShopItemEventModel (eventItemNode);
					PurchasableEventList.Add (purchasableEvent);
				}
			}
		}

		public List<MutableShopItemEventModel> UpdatePurchasableList(double unixtime, ImmutableShopItemEventModel purchasedEvent = null){
			var purchasableList = new List<MutableShopItemEventModel> ();
			foreach (var item in PurchasableEventList) {
				if (item.Purchasable (unixtime)) {
					if (purchasedEvent != null && item.GoodsId == purchasedEvent.GoodsId) {
						item.Purchased ();
					}
					item.UpdateSaleInfo ();
					purchasableList.Add (item);
				}
			}
			// Events that fail the check are dropped for good, so later calls only see what
			// survived; the returned list is the field itself, not a copy.
			PurchasableEventList = new List<MutableShopItemEventModel> (purchasableList);
			return PurchasableEventList;
		}
	}
}
