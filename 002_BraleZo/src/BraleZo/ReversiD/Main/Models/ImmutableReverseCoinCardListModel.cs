/*
 * Holds the cards offered for reverse coins. They are parsed from the node's card array into a
 * list exposed by index, count and enumeration.
 */
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;
using BraleZo.ReversiD.Models;

namespace BraleZo.ReversiD.Main.Models
{
	public class ImmutableReverseCoinCardListModel : AppModel, IEnumerable
	{
		protected List<ImmutableReverseCoinCardModel> mList;

		public ImmutableReverseCoinCardListModel(JSONNode node)
		{
			mList = new List<ImmutableReverseCoinCardModel>();
			Parse(node);
		}

		public bool Exist {
			get {
				return Count > 0;
			}
		}

		public int Count {
			get {
				return mList.Count;
			}
		}

		public ImmutableReverseCoinCardModel this[int index] {
			get {
				return mList[index];
			}
		}

		public IEnumerator GetEnumerator()
		{
			return new ListEnumerator<ImmutableReverseCoinCardModel>(mList);
		}

		public List<ImmutableReverseCoinCardModel> GetPurchasableList(double unixtime)
		{
			// Builds a new list of the cards purchasable at the given time. As a side effect it
			// refreshes each kept card's cached sale, so its Current values match the present sale
			// state.
			List<ImmutableReverseCoinCardModel> v_list = new List<ImmutableReverseCoinCardModel>();
			foreach (var card in mList) {
				if (card.Purchasable(unixtime)) {
					card.UpdateSaleInfo();
					v_list.Add(card);
				}
			}
			return v_list;
		}

		protected virtual void Parse(JSONNode node)
		{
			// A null node leaves the list empty, so Exist is false.
			if (node == null) {
				return;
			}
			JSONArray arr = node["card"].AsArray;
			foreach (JSONNode card in arr) {
				ImmutableReverseCoinCardModel model = new ImmutableReverseCoinCardModel(card);
				mList.Add(model);
			}
		}
	}
}
