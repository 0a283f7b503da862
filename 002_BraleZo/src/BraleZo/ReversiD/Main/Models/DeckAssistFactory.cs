/*
 * Supplies fixed option tables and builds deck-assist models for a deck type.
 * CreateFirstSelectMenuList gives NORMAL decks one menu entry per title, while CUP and CLASS_MATCH
 * decks get an empty list. CreateDefaultAssist picks the assist model by deck type, and for any
 * other type it logs an error and returns null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BraleZo.ReversiD.Common;

namespace BraleZo.ReversiD.Main.Models
{
	/// <summary>
	/// For DeckAssist.cs.
	/// </summary>
	public static class DeckAssistFactory
	{
		/// <summary>
		/// Parallel to TITLE_LIST: index 0 is MAX_COST and index 1 is DECK_MASTER.
		/// </summary>
		public static readonly List<DeckAssistType> ASSIST_TYPE_LIST = new List<DeckAssistType>
		{
			DeckAssistType.MAX_COST,
			DeckAssistType.DECK_MASTER,
		};

		public static readonly List<string> TITLE_LIST = new List<string>
		{
			"最大コスト",
			"属性制限",
		};

		/// <summary>
		/// Cost limits in descending steps of 10, from 200 down to 80.
		/// </summary>
		public static readonly List<int> COST_LIST = new List<int>
		{
			200,
			190,
			180,
			170,
			160,
			150,
			140,
			130,
			120,
			110,
			100,
			90,
			80,
		};

		public static readonly List<DeckMaster> DECK_MASTER_LIST = new List<DeckMaster>
		{
			DeckMaster.COMBINATION,
			DeckMaster.CONTROL,
			DeckMaster.BEATDOWN,
			DeckMaster.DECK,
		};

		public static List<ISelectMenuInfo> CreateFirstSelectMenuList(DeckType deckType)
		{
			var list = new List<ISelectMenuInfo>();

			switch (deckType)
			{
				case DeckType.NORMAL:
					TITLE_LIST.ForEach(title =>
					{
						list.Add(new SelectMenuInfo(title, CheckableType.UNKNOWN, false));
					});
					break;

				case DeckType.CUP:
				case DeckType.CLASS_MATCH:
					// Not suported yet.
					break;

				// An unknown type logs an error and still returns the empty list.
				default:
					UnityEngine.Debug.LogError("Invalid DeckType: " + deckType);
					break;
			}

			return list;
		}

		/// <summary>
		/// Create default IDeckAssist.
		/// </summary>
		public static IDeckAssist CreateDefaultAssist(int userMaxCost, DeckTypeInfoModel deckTypeInfo)
		{
			switch (deckTypeInfo.Type)
			{
				case DeckType.NORMAL:
					// Normal and cup decks use the deck type's MaxCost and ignore userMaxCost.
					return new NormalDeckAssistModel(deckTypeInfo.MaxCost);

				case DeckType.CUP:
					return new CupDeckAssistModel(deckTypeInfo.MaxCost, deckTypeInfo.RegulationText);

				case DeckType.CLASS_MATCH:
					// Class match takes the smaller of the two limits: a deck limit of 150 and a
					// user limit of 120 give 120.
					return new ClassMatchDeckAssistModel(Math.Min(deckTypeInfo.MaxCost, userMaxCost), deckTypeInfo.RegulationText);

				default:
					UnityEngine.Debug.LogError("Invalid DeckType: " + deckTypeInfo.Type);
					return null;
			}
		}
	}
}
