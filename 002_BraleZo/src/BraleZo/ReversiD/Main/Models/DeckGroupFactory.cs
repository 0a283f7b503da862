/*
 * Builds the deck-group radio menu. CreateValidDeckTypeList walks NORMAL, CLASS_MATCH, CUP and
 * TRIAL_DECK in that fixed order. It always keeps NORMAL and keeps each other type only when the
 * validator reports decks of that kind. CreateSelectMenuInfoList turns the result into radio
 * entries named by DeckHelper and checks only the entry equal to the active type; if the active
 * type was filtered out, no entry is checked.
 */
using System;
using System.Collections.Generic;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main.Helpers;

namespace BraleZo.ReversiD.Main.Models
{
	public static class DeckGroupFactory
	{
		/// <summary>
		/// NORMAL, CLASS_MATCH, CUP, TRIAL_DECK.
		/// </summary>
		static readonly List<DeckType> GROUP_ALL_LIST = new List<DeckType>
        {
            DeckType.NORMAL,
            DeckType.CLASS_MATCH,
            DeckType.CUP,
            DeckType.TRIAL_DECK,
        };

		/// <summary>
		/// Create DeckGroupSelectMenuModel.
		/// </summary>
		public static List<ISelectMenuInfo> CreateSelectMenuInfoList(DeckType activeDeckType, DeckValidator deckValidator)
		{
			// Filter valid type list.
			List<DeckType> validList = CreateValidDeckTypeList(deckValidator);

			var infoList = new List<ISelectMenuInfo>();

			// Create RadioButtonInfo list.
			validList.ForEach(deckType =>
			{
                // At most one entry is checked, because each deck type appears once in the valid
                // list.
                bool isChecked = (deckType == activeDeckType);
                RadioButtonInfo info = CreateInfo(DeckHelper.GetDeckTypeName(deckType), isChecked);
				infoList.Add(info);
			});

			return infoList;
		}

		/// <summary>
		/// Create Valid DeckType list.
		/// </summary>
		public static List<DeckType> CreateValidDeckTypeList(DeckValidator deckValidator)
		{
			var list = new List<DeckType>();

			GROUP_ALL_LIST.ForEach(deckType =>
			{
                // Every listed case overwrites this initial value. The default branch throws, so a
                // type added to GROUP_ALL_LIST also needs a case here.
                bool isValid = true;

				switch (deckType)
				{
                    case DeckType.NORMAL:
                        isValid = true;
                        break;

					case DeckType.CLASS_MATCH:
						isValid = deckValidator.HasClassMatchDeckList;
						break;

                    case DeckType.CUP:
                        isValid = deckValidator.HasCupDeckList;
                        break;

                    case DeckType.TRIAL_DECK:
						isValid = deckValidator.HasTrialDeckList;
						break;

					default:
						throw new Exception("Invalid deckType. " + deckType);
				}

				// Kept types stay in GROUP_ALL_LIST order, which sets the order of the menu
				// entries.
				if (isValid) { list.Add(deckType); }
			});

			return list;
		}

		/// <summary>
		/// Create RadioButtonInfo.
		/// </summary>
		static RadioButtonInfo CreateInfo(string title, bool isChecked)
		{
			var info = new RadioButtonInfo(title, isChecked);
			return info;
		}
	}
}
