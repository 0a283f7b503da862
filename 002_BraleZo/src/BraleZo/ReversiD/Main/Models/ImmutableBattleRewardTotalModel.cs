/*
 * Parses one reward block into gold, StarPiece, cards and evolution items. Both lists are always
 * created, and each is empty when its key is absent.
 */
using BraleZo.ReversiD.Main.Helpers;
using BraleZo.ReversiD.Models;
using SimpleJSON;
using System.Collections.Generic;


namespace BraleZo.ReversiD.Main.Models
{
	public class ImmutableBattleRewardTotalModel : AppModel
	{
		public ImmutableBattleRewardTotalModel(JSONNode node)
		{
			Parse(node);
		}

		public int Gold
		{
			get;
			private set;
		}

		public int StarPiece
		{
			get;
			private set;
		}

		public List<ImmutableCardModel> Cards
		{
			get;
			private set;
		}

		public List<ImmutableEvolutionItemModel> EvolutionItems
		{
			get;
			private set;
		}

		private void Parse(JSONNode node)
		{
			Gold = AppModel.ParseJSONValue<int>(node, "gold", 0);
			// StarPiece is read from the "vc" key.
			StarPiece = AppModel.ParseJSONValue<int>(node, "vc", 0);
			Cards = new List<ImmutableCardModel>();
			if (ValidateJSONValue(node, "card"))
			{
				JSONArray card_list = node["card"].AsArray;
				foreach (JSONNode n in card_list)
				{
					ImmutableCardModel model = new ImmutableCardModel(n);
					Cards.Add(model);
				}
			}
			// The cards are put back in GETTIME order by CardSortHelper, so the order of the JSON
			// array is not kept.
			Cards = CardSortHelper.Sort(Cards, CardSort.GETTIME);

			EvolutionItems = new List<ImmutableEvolutionItemModel>();
			if (ValidateJSONValue(node, "evoitem"))
			{
				JSONArray arr = node["evoitem"].AsArray;
				foreach (JSONNode n in arr)
				{
					ImmutableEvolutionItemModel model = new ImmutableEvolutionItemModel(n);
					EvolutionItems.Add(model);
				}
			}
		}
	}
}
