/*
 * Sorts evolution items into four typed lists keyed by EvolutionItemType, each filled from the
 * JSON array named after its lowercased type, and also keeps every item in All. The typed lists
 * and All hold the same objects, so a count changed by Update shows through both.
 * GetNewPurchasableList builds a second box from a null node and copies in the items purchasable
 * at the given time; that box shares item objects with this one.
 */
using System;
using System.Collections.Generic;

using SimpleJSON;
using UnityEngine;

using BraleZo.ReversiD.Models;

namespace BraleZo.ReversiD.Main.Models
{
	public class MutableEvolutionItemBoxListModel : AppModel
	{
		public List<MutableEvolutionItemModel> All { get; private set; }

		/// <summary>
		/// Maps a tab index (0 to 3, the kinds in their order after UNKNOWN) to one of the four
		/// typed lists; any other value logs an error and returns null.
		/// </summary>
		public List<MutableEvolutionItemModel> this[int index] {
			get {
				var items = default(List<MutableEvolutionItemModel>);
				// Adding MATERIAL's value turns the zero-based tab index into an enum value, so
				// index 0 selects Materials; a negative or too-large index falls through to
				// default.
				switch(index + (int)EvolutionItemType.MATERIAL) {
				case (int)EvolutionItemType.MATERIAL:
					items = Materials; break;
				case (int)EvolutionItemType.JEWEL:
					items = Jewels; break;
				case (int)EvolutionItemType.METAL:
					items = Metals; break;
				case (int)EvolutionItemType.CARD:
					items = Cards; break;
				default:
					Debug.LogError("Index of evolution box list is invalid.");
					break;
				}
				return items;
			}
		}

		public List<MutableEvolutionItemModel> Materials {
			get{ return mItems[EvolutionItemType.MATERIAL]; }
		}
		public List<MutableEvolutionItemModel> Jewels {
			get{ return mItems[EvolutionItemType.JEWEL]; }
		}
		public List<MutableEvolutionItemModel> Metals {
			get { return mItems[EvolutionItemType.METAL]; }
		}
		public List<MutableEvolutionItemModel> Cards {
			get { return mItems[EvolutionItemType.CARD]; }
		}

		private Dictionary<EvolutionItemType, List<MutableEvolutionItemModel>> mItems;

		public MutableEvolutionItemBoxListModel(JSONNode node)
		{
			mItems = new Dictionary<EvolutionItemType, List<MutableEvolutionItemModel>>();
			All = new List<MutableEvolutionItemModel>();
			Parse(node);
		}

		public MutableEvolutionItemBoxListModel GetNewPurchasableList(double unixtime){
			var list = new MutableEvolutionItemBoxListModel (null);
			MergePurchasableItems (list, EvolutionItemType.MATERIAL, unixtime);
			MergePurchasableItems (list, EvolutionItemType.JEWEL, unixtime);
			MergePurchasableItems (list, EvolutionItemType.METAL, unixtime);
			MergePurchasableItems (list, EvolutionItemType.CARD, unixtime);
			return list;
		}

		public void Update(ImmutableEvolutioItemSaleResultModel result) {
			foreach (var resultItem in result.ResultItems) {
				// Each result item updates at most one stored item: the search stops at the first
				// id match across the lists, and ids not found are ignored.
				foreach (var items in mItems.Values) {
					bool isUpdated = UpdateByType(items, resultItem);
					if (isUpdated) {
						break;
					}
				}
			}
		}

		public override string ToString ()
		{
			return string.Format ("[MutableEvolutionItemBoxListModel: Materials={0}, Jewels={1}, Metals={2}, Cards={3}]", Materials, Jewels, Metals, Cards);
		}



		#region private method

		private void Parse(JSONNode node) {
			ParseByType (node, EvolutionItemType.MATERIAL);
			ParseByType (node, EvolutionItemType.JEWEL);
			ParseByType (node, EvolutionItemType.METAL);
			ParseByType (node, EvolutionItemType.CARD);
		}

		private void ParseByType(JSONNode node, EvolutionItemType type) {
			var items = new List<MutableEvolutionItemModel>();
			// The list is registered before the key check, so every type has an entry even when
			// its array is absent; the typed getters and MergePurchasableItems index mItems
			// directly and rely on that.
			mItems.Add(type, items);
			// The key is the enum name in lower case, e.g. MATERIAL reads "material".
			var key = type.ToString().ToLower();
			if (!ValidateJSONValue(node, key)) {
				return;
			}
			var evolutionItems = node[key].AsArray;
			foreach (JSONNode item in evolutionItems) {
				var evolutionItem = new MutableEvolutionItemModel(item);
				items.Add(evolutionItem);
				All.Add(evolutionItem);
			}
		}

		private bool UpdateByType(List<MutableEvolutionItemModel> items, EvolutionItemResult resultItem){
			foreach (var item in items) {
				if(item.Id == resultItem.Id){
					// The stored count is overwritten with Count.After, not adjusted by a
					// difference.
					item.ChangeCount(resultItem.Count.After);
					return true;
				}
			}
			return false;
		}

		private void MergePurchasableItems (MutableEvolutionItemBoxListModel list, EvolutionItemType type, double unixtime)
		{
			var myItems = mItems[type];
			var saleItems = list.mItems [type];
			foreach (var item in myItems) {
				if (item.Purchasable (unixtime)) {
					// Items are shared with this box, so refreshing the sale cache here also
					// changes what this box's items report.
					item.UpdateSaleInfo ();
					saleItems.Add (item);
					list.All.Add (item);
				}
			}
		}

		#endregion
	}
}
