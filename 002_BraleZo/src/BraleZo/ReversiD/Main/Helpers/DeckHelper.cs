using UnityEngine;

using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Prefs;
using BraleZo.ReversiD.Utils;

namespace BraleZo.ReversiD.Main.Helpers
{
	/// <summary>
	/// デッキヘルパ: deck type names and rules, the deck last used (kept in UserPrefs), and the costs,
	/// attack and HP a deck type's rules give a card.
	/// </summary>
	public static class DeckHelper
	{
		/// <summary>
		/// デッキ種別の名前.
		/// </summary>
		public static string GetDeckTypeName(DeckType deckType)
		{
			switch (deckType)
			{
			case DeckType.NORMAL:		return "マイデッキ";
			case DeckType.CUP:			return "カップ戦デッキ";
			case DeckType.TRIAL_DECK:	return "お試しデッキ";
			case DeckType.CLASS_MATCH:	return "クラスマッチデッキ";
			}
			return string.Empty;
		}

		/// <summary>
		/// デッキ種別の短い名前 (ナビゲーションバー、ストックデッキの保存元).
		/// </summary>
		public static string GetDeckTypeShortName(DeckType deckType)
		{
			switch (deckType)
			{
			case DeckType.NORMAL:		return "マイデッキ";
			case DeckType.CUP:			return "カップ戦";
			case DeckType.TRIAL_DECK:	return "お試し";
			case DeckType.CLASS_MATCH:	return "クラスマッチ";
			}
			return string.Empty;
		}

		/// <summary>
		/// デッキルールのあるデッキ種別か (カップ戦、クラスマッチ).
		/// </summary>
		public static bool IsSpecialDeck(DeckType deckType)
		{
			return deckType == DeckType.CUP || deckType == DeckType.CLASS_MATCH;
		}

		/// <summary>
		/// 編成できるデッキ種別か (お試しデッキは編成できない).
		/// </summary>
		public static bool EditableDeckType(DeckType deckType)
		{
			return deckType == DeckType.NORMAL || deckType == DeckType.CUP || deckType == DeckType.CLASS_MATCH;
		}

		/// <summary>
		/// デッキを表示する領域 (ナビゲーションバーとタブバーを除いた領域).
		/// </summary>
		public static Rect GetStandardDisplayRect()
		{
			return LayoutUtils.RECT_EXCLUDE_TAB_NAV_BAR;
		}

		/// <summary>
		/// ストックデッキの並び順の名前.
		/// </summary>
		public static string GetStockDeckSortTitle(StockDeckSort sort)
		{
			switch (sort)
			{
			case StockDeckSort.SAVE_DATE:	return "保存日順";
			case StockDeckSort.FAVORITE:	return "お気に入り順";
			case StockDeckSort.TRIBE:		return "部族順";
			case StockDeckSort.LEADER:		return "リーダー順";
			case StockDeckSort.SAVED_GROUP:	return "保存分類順";
			case StockDeckSort.ALPHABET:	return "ABC順";
			}
			return string.Empty;
		}

		/// <summary>
		/// 最後に使ったデッキの番号 (1から). The number saved on this device for the list's deck type comes
		/// first, else the one the server sent with the list; a trial deck is found by its saved id.
		/// An empty list gives 0.
		/// </summary>
		public static int GetLastDeckNo(ICardDeckList deckList)
		{
			if (deckList == null || deckList.DeckCount == 0) {
				return 0;
			}

			int deckNo = deckList.LastUseDeckNo;
			if (deckList.IsTrial) {
				string trialDeckId = UserPrefs.GetLastUseTrialDeckId();
				for (int i = 0; i < deckList.DeckCount; i++) {
					if (trialDeckId != null && deckList[i].TrialDeckId == trialDeckId) {
						deckNo = i + 1;
					}
				}
			} else if (PlayerPrefs.HasKey(UserPrefs.KEY_LAST_USE_DECK_NO + SuffixKey(deckList))) {
				deckNo = UserPrefs.GetLastUseDeckNo(SuffixKey(deckList));
			}

			return Mathf.Clamp(deckNo, 1, deckList.DeckCount);
		}

		/// <summary>
		/// 最後に使ったデッキの番号を保存 (お試しデッキはそのID).
		/// </summary>
		public static void SaveLastUseDeckNo(ICardDeckList deckList, int deckNo)
		{
			if (deckList.IsTrial) {
				if (deckNo >= 1 && deckNo <= deckList.DeckCount) {
					SaveLastUseTrialDeckId(deckList[deckNo - 1].TrialDeckId);
				}
				return;
			}
			UserPrefs.SaveLastUseDeckNo(SuffixKey(deckList), deckNo);
			UserPrefs.SaveLastUseDeckType(deckList.Type);
			UserPrefs.Save();
		}

		/// <summary>
		/// 最後に使ったお試しデッキのIDを保存.
		/// </summary>
		public static void SaveLastUseTrialDeckId(string trialDeckId)
		{
			UserPrefs.SaveLastUseTrialDeckId(trialDeckId);
			UserPrefs.SaveLastUseDeckType(DeckType.TRIAL_DECK);
			UserPrefs.Save();
		}

		/// <summary>
		/// 最初に表示するデッキ種別: the trial decks when one was used last and there are trial decks, else
		/// the player's own.
		/// </summary>
		public static DeckType GetDisplayDeckType(ICardDeckList trialDeckList)
		{
			if (trialDeckList != null && trialDeckList.DeckCount > 0 && UserPrefs.GetLastUseDeckType() == DeckType.TRIAL_DECK) {
				return DeckType.TRIAL_DECK;
			}
			return DeckType.NORMAL;
		}

		/// <summary>
		/// デッキ種別のコスト軽減: the sum of the deck type's cost cuts that name the card (by its id or its
		/// original's) or, naming no card, its rarity. Positive lowers the cost, negative raises it.
		/// </summary>
		public static int GetCostCut(DeckTypeInfoModel info, ImmutableCardModel card)
		{
			if (info == null || card == null) {
				return 0;
			}

			int costCut = 0;
			foreach (ImmutableDeckCostCutModel rule in info.CostCuts) {
				bool match = string.IsNullOrEmpty(rule.CardId)
					? rule.Rarity != Rarity.UNKNOWN && rule.Rarity == card.Rarity
					: rule.CardId == card.Id || rule.CardId == card.RootCardId;
				if (match) {
					costCut += rule.CostCut;
				}
			}
			return costCut;
		}

		/// <summary>
		/// デッキ種別のルールでのコスト (0より下がらない).
		/// </summary>
		public static int GetSpecialCost(DeckTypeInfoModel info, ImmutableCardModel card)
		{
			return Mathf.Max(0, card.Cost - GetCostCut(info, card));
		}

		/// <summary>
		/// 属性補正を掛けた攻撃力.
		/// </summary>
		public static int GetSpecialATK(IElementCorrection correction, ImmutableCardModel card)
		{
			if (correction == null) {
				return card.ATK;
			}
			switch (card.Tribe)
			{
			case Tribe.GOD:		return Mathf.FloorToInt(card.ATK * correction.GodAttackCoefficient);
			case Tribe.DEMON:	return Mathf.FloorToInt(card.ATK * correction.EvilAttackCoefficient);
			case Tribe.DRAGON:	return Mathf.FloorToInt(card.ATK * correction.DragonAttackCoefficient);
			}
			return card.ATK;
		}

		/// <summary>
		/// 属性補正を掛けたHP.
		/// </summary>
		public static int GetSpecialHP(IElementCorrection correction, ImmutableCardModel card)
		{
			if (correction == null) {
				return card.HP;
			}
			switch (card.Tribe)
			{
			case Tribe.GOD:		return Mathf.FloorToInt(card.HP * correction.GodHPCoefficient);
			case Tribe.DEMON:	return Mathf.FloorToInt(card.HP * correction.EvilHPCoefficient);
			case Tribe.DRAGON:	return Mathf.FloorToInt(card.HP * correction.DragonHPCoefficient);
			}
			return card.HP;
		}

		private static string SuffixKey(ICardDeckList deckList)
		{
			return deckList.Type.ToString();
		}
	}
}
