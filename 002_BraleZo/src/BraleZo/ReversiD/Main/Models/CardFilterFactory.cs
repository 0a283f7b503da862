/*
 * Builds the filter lists for the card box, power-up material, shop and helper edit screens. Each
 * method makes a per-user persistence prefix, adds filters in a fixed order, and only then calls
 * RestoreByCheckedList with the caller's checked lists, so every filter exists before any state is
 * restored. Deck filters for class match and cup are added only when the validator returns a list
 * for them. The REINFORCE state drops the card-type and evolution filters in every method that
 * uses the two private helpers.
 */
using System.Collections.Generic;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;

namespace BraleZo.ReversiD.Main.Models
{
	public static class CardFilterFactory
	{
		/// <summary>
		/// Filter order is tribe, card type, normal decks, class-match decks, cup decks, evolution
		/// type; the optional filters are skipped when their condition fails, so the count varies
		/// with deck availability and box state.
		/// </summary>
		public static CardFilterInfoList CreateCardBox(DeckValidator deckValidator, List<List<int>> checkedList, CardBoxStateType cardBoxState)
		{
			// The user ID is joined to a screen-specific suffix, so user "42" gets
			// "42_cardbox_filter_" and each user and screen keeps separate saved state.
			string persistantGroup = UserManager.Instance.User.UserId + "_cardbox_filter_";
			CardFilterInfoList cardFilterInfoList = new CardFilterInfoList();
			cardFilterInfoList.AddFilterInfo(new CardFilterInfoTribe(persistantGroup));
			CardFilterFactory.AddCardTypeIfRequired(cardFilterInfoList, persistantGroup, cardBoxState);
			// The normal deck list is not null-checked here; CardFilterInfoDeck throws if it is
			// null, so the validator must always supply it.
			CardDeckListModel normalDeckList = deckValidator.GetDeckListModel(DeckType.NORMAL);
			cardFilterInfoList.AddFilterInfo(new CardFilterInfoDeck(persistantGroup, normalDeckList));
			CardDeckListModel classMatchDeckList = deckValidator.GetDeckListModel(DeckType.CLASS_MATCH);
			if (classMatchDeckList != null)
			{
				cardFilterInfoList.AddFilterInfo(new CardFilterInfoDeck(persistantGroup, classMatchDeckList));
			}
			CardDeckListModel cupDeckList = deckValidator.GetDeckListModel(DeckType.CUP);
			if (cupDeckList != null)
			{
				cardFilterInfoList.AddFilterInfo(new CardFilterInfoDeck(persistantGroup, cupDeckList));
			}
			CardFilterFactory.AddEvolutionTypeIfRequired(cardFilterInfoList, persistantGroup, cardBoxState);
			// Runs after all additions so every filter can receive its checked state.
			cardFilterInfoList.RestoreByCheckedList(checkedList);
			return cardFilterInfoList;
		}

		/// <summary>
		/// Same order as CreateCardBox, with a skill filter for the card being powered up placed
		/// between the deck filters and the evolution filter.
		/// </summary>
		public static CardFilterInfoList CreatePowerUpMaterialCardBox(ImmutableCardModel powerUpCard, DeckValidator deckValidator, List<List<int>> checkedList, CardBoxStateType cardBoxState)
		{
			string persistantGroup = UserManager.Instance.User.UserId + "_powerup_material_filter_";
			CardFilterInfoList cardFilterInfoList = new CardFilterInfoList();
			cardFilterInfoList.AddFilterInfo(new CardFilterInfoTribe(persistantGroup));
			CardFilterFactory.AddCardTypeIfRequired(cardFilterInfoList, persistantGroup, cardBoxState);
			CardDeckListModel normalDeckList = deckValidator.GetDeckListModel(DeckType.NORMAL);
			cardFilterInfoList.AddFilterInfo(new CardFilterInfoDeck(persistantGroup, normalDeckList));
			CardDeckListModel classMatchDeckList = deckValidator.GetDeckListModel(DeckType.CLASS_MATCH);
			if (classMatchDeckList != null)
			{
				cardFilterInfoList.AddFilterInfo(new CardFilterInfoDeck(persistantGroup, classMatchDeckList));
			}
			CardDeckListModel cupDeckList = deckValidator.GetDeckListModel(DeckType.CUP);
			if (cupDeckList != null)
			{
				cardFilterInfoList.AddFilterInfo(new CardFilterInfoDeck(persistantGroup, cupDeckList));
			}
			// In the SAME_SKILL state the skill filter is left out entirely rather than added and
			// preselected.
			if (cardBoxState != CardBoxStateType.SAME_SKILL)
			{
				cardFilterInfoList.AddFilterInfo(new CardFilterInfoSkill(persistantGroup, powerUpCard));
			}
			CardFilterFactory.AddEvolutionTypeIfRequired(cardFilterInfoList, persistantGroup, cardBoxState);
			cardFilterInfoList.RestoreByCheckedList(checkedList);
			return cardFilterInfoList;
		}

		/// <summary>
		/// Only tribe and card-type filters, with no deck or evolution filters.
		/// </summary>
		public static CardFilterInfoList CreateShopCard(List<List<int>> checkedList)
		{
			string persistantGroup = UserManager.Instance.User.UserId + "_shop_card_filter_";
			CardFilterInfoList cardFilterInfoList = new CardFilterInfoList();
			cardFilterInfoList.AddFilterInfo(new CardFilterInfoTribe(persistantGroup));
			// Passing UNKNOWN means the card-type filter keeps every entry with text, including
			// the one that NORMAL would exclude.
			cardFilterInfoList.AddFilterInfo(new CardFilterInfoCardType(persistantGroup, StaticData.Instance.CardTypeString, CardBoxStateType.UNKNOWN));
			cardFilterInfoList.RestoreByCheckedList(checkedList);
			return cardFilterInfoList;
		}

		/// <summary>
		/// Unlike the other screens, no tribe filter is added; the list starts with the card type,
		/// unless the state is REINFORCE.
		/// </summary>
		public static CardFilterInfoList CreateHelperEdit(DeckValidator deckValidator, List<List<int>> checkedList, Tribe targetTribe, CardBoxStateType cardBoxState)
		{
			string persistantGroup = UserManager.Instance.User.UserId + "_helper_edit_filter_";
			CardFilterInfoList cardFilterInfoList = new CardFilterInfoList();
			CardFilterFactory.AddCardTypeIfRequired(cardFilterInfoList, persistantGroup, cardBoxState);
			CardDeckListModel normalDeckList = deckValidator.GetDeckListModel(DeckType.NORMAL);
			cardFilterInfoList.AddFilterInfo(new CardFilterInfoDeck(persistantGroup, normalDeckList));
			CardDeckListModel classMatchDeckList = deckValidator.GetDeckListModel(DeckType.CLASS_MATCH);
			if (classMatchDeckList != null)
			{
				cardFilterInfoList.AddFilterInfo(new CardFilterInfoDeck(persistantGroup, classMatchDeckList));
			}
			CardDeckListModel cupDeckList = deckValidator.GetDeckListModel(DeckType.CUP);
			if (cupDeckList != null)
			{
				cardFilterInfoList.AddFilterInfo(new CardFilterInfoDeck(persistantGroup, cupDeckList));
			}
			CardFilterFactory.AddEvolutionTypeIfRequired(cardFilterInfoList, persistantGroup, cardBoxState);
			cardFilterInfoList.RestoreByCheckedList(checkedList);
			return cardFilterInfoList;
		}

		/// <summary>
		/// Skips the card-type filter for REINFORCE; any other state, including NORMAL, is passed
		/// on, and CardFilterInfoCardType uses it to decide which entries it keeps.
		/// </summary>
		private static void AddCardTypeIfRequired(CardFilterInfoList info, string persistantGroup, CardBoxStateType cardBoxState)
		{
			if (cardBoxState == CardBoxStateType.REINFORCE)
			{
				return;
			}
			info.AddFilterInfo(new CardFilterInfoCardType(persistantGroup, StaticData.Instance.CardTypeString, cardBoxState));
		}

		/// <summary>
		/// Skips the evolution-type filter for REINFORCE and adds it for every other state.
		/// </summary>
		private static void AddEvolutionTypeIfRequired(CardFilterInfoList info, string persistantGroup, CardBoxStateType cardBoxState)
		{
			if (cardBoxState == CardBoxStateType.REINFORCE)
			{
				return;
			}
			info.AddFilterInfo(new CardFilterInfoEvolutionType(persistantGroup));
		}
	}
}
