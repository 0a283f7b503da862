/*
 * Sorts card lists for the card box, the deck screen and the reverse-coin exchange, and gives a
 * display label for each sort mode. SortForReverseCoinShop first narrows the entries with
 * CardBoxFilterHelper.FilterByTribe on their cards, maps the survivors back to shop entries, and
 * sets a base order of ReferenceNo descending. SortForReverseCoinShop and SortForDeck build a
 * compound order by re-sorting the whole list several times. LINQ's OrderBy is stable, so the last
 * key applied is the primary one. Sort instead chains ThenBy calls, so its first key is primary.
 * No state is shared between calls.
 */
using System.Collections.Generic;
using System.Linq;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Models;
using UnityEngine;

namespace BraleZo.ReversiD.Main.Helpers
{
	public static class CardBoxSortHelper
	{
		/// <summary>
		/// 交換所用のソート
		/// </summary>
		/// <returns>The for reverse coin shop.</returns>
		/// <param name="list">List.</param>
		/// <param name="filter">Filter.</param>
		/// <param name="sort">Sort.</param>
		public static List<ImmutableReverseCoinCardModel> SortForReverseCoinShop(List<ImmutableReverseCoinCardModel> list, CardFilter filter, CardSort sort)
		{
			List<ImmutableReverseCoinCardModel> result = null;

			// Takes the card out of each entry so that the tribe filter, which works on cards, can
			// be used here.
			var originalCards = list.Select(item => item.Card).ToList ();

			var filteredCards = CardBoxFilterHelper.FilterByTribe (originalCards, filter);

			// Maps each card that passes the filter back to its shop entry with List.Find and ==.
			// If two entries hold the same card, both map to the first of them, so that entry
			// appears twice.
			result = filteredCards.Select (card => list.Find (item => item.Card == card)).ToList ();

			// referenceNoで処理する都合上default前提のソートとして扱う
			result = result.OrderByDescending (item => item.Card.ReferenceNo).ToList ();

			// Each case re-sorts the whole list, so the key on its last line is primary and the
			// earlier keys break ties. ReferenceNo descending is the final tiebreaker. A sort
			// value with no case here keeps the ReferenceNo-descending order.
			switch (sort) {
			case CardSort.RARITY:
				result = result.OrderBy (item => item.Card.Tribe).ToList ();
				// A ToTime of zero or less becomes double.MaxValue, so such entries come after
				// every positive ToTime. For example, ToTime values 500, 200 and 0 end up ordered
				// 200, 500, 0.
				result = result.OrderBy (item => item.ToTime <= 0 ? double.MaxValue : item.ToTime).ToList ();
				// Result: RarityType ascending is primary, then ToTime, then Tribe, then
				// ReferenceNo descending.
				result = result.OrderBy (item => item.Card.RarityType).ToList ();

				break;

			case CardSort.ELEMENT:
				result = result.OrderBy (item => item.ToTime <= 0 ? double.MaxValue : item.ToTime).ToList ();
				result = result.OrderBy (item => item.Card.RarityType).ToList ();
				// Here Tribe is primary, then RarityType, then ToTime with non-positive values
				// last.
				result = result.OrderBy (item => item.Card.Tribe).ToList ();

				break;

			case CardSort.PURCHASE_REVERSE_COIN_PRICE:
				result = result.OrderBy (item => item.Card.Tribe).ToList ();
				result = result.OrderBy (item => item.Card.RarityType).ToList ();
				// Highest Price comes first. Equal prices fall back to RarityType, then Tribe.
				result = result.OrderByDescending (item => item.Price).ToList ();

				break;

			case CardSort.PURCHASE_FROM_TIME:
				result = result.OrderBy (item => item.Card.Tribe).ToList ();
				result = result.OrderBy (item => item.Card.RarityType).ToList ();
				// Newest FromTime comes first. Ties fall back to RarityType, then Tribe.
				result = result.OrderByDescending (item => item.FromTime).ToList ();

				break;

			case CardSort.PURCHASE_TO_TIME:
				result = result.OrderBy (item => item.Card.Tribe).ToList ();
				result = result.OrderBy (item => item.Card.RarityType).ToList ();
				// Soonest positive ToTime comes first, and entries with a ToTime of zero or less
				// go last.
				result = result.OrderBy (item => item.ToTime <= 0 ? double.MaxValue : item.ToTime).ToList ();

				break;
			}

			return result;
		}


		/// <summary>
		/// Builds one OrderBy/ThenBy chain per mode, where the first key is primary. The
		/// comparisons only run when the chain is turned into a list at the return.
		/// </summary>
		public static List<ImmutableCardModel> Sort(List<ImmutableCardModel> cards, CardSort sort)
		{
			IOrderedEnumerable<ImmutableCardModel> orderedCard = null;

			switch (sort) {
			case CardSort.GETTIME:
				orderedCard = cards.OrderByDescending (card => card.GetTime) // 入手日
				.ThenBy (card => card.Tribe) // 属性
				.ThenByDescending (card => card.RarityType) // レアリティ
				.ThenByDescending (card => card.ReferenceNo); // リファレンスNo
				break;

			case CardSort.RARITY:
				orderedCard = cards.OrderByDescending (card => card.RarityType) // レアリティ
				.ThenBy (card => card.Tribe) // 属性
				.ThenByDescending (card => card.ReferenceNo) // リファレンスNo
				.ThenByDescending (card => card.Level) // レベル
				.ThenByDescending (card => card.GetTime); // 入手日
				cards = orderedCard.ToList ();
				break;
			case CardSort.ELEMENT:
				orderedCard = cards.OrderBy (card => card.Tribe) // 属性
				.ThenByDescending (card => card.RarityType) // レアリティ
				.ThenByDescending (card => card.ReferenceNo) // リファレンスNo
				.ThenByDescending (card => card.Level) // レベル
				.ThenByDescending (card => card.GetTime); // 入手日
				break;

			case CardSort.TYPE:
				orderedCard = cards.OrderBy (card => card.CardType) // 印順
				.ThenBy (card => card.Tribe) // 属性
				.ThenByDescending (card => card.RarityType) // レアリティ
				.ThenByDescending (card => card.ReferenceNo) // リファレンスNo
				.ThenByDescending (card => card.Level); // レベル
				break;
			case CardSort.LEVEL:
				orderedCard = cards.OrderByDescending (card => card.Level) // レベル
				.ThenBy (card => card.Tribe) // 属性
				.ThenByDescending (card => card.RarityType) // レアリティ
				.ThenByDescending (card => card.ReferenceNo) // リファレンスNo
				.ThenByDescending (card => card.GetTime); // 入手日
				break;
			case CardSort.HP:
				orderedCard = cards.OrderByDescending (card => card.HP) // HP
				.ThenBy (card => card.Tribe) // 属性
				.ThenByDescending (card => card.RarityType) // レアリティ
				.ThenByDescending (card => card.ReferenceNo) // リファレンスNo
				.ThenByDescending (card => card.GetTime); // 入手日
				break;
			case CardSort.ATTACK:
				orderedCard = cards.OrderByDescending (card => card.ATK) // ATK
				.ThenBy (card => card.Tribe) // 属性
				.ThenByDescending (card => card.RarityType) // レアリティ
				.ThenByDescending (card => card.ReferenceNo) // リファレンスNo
				.ThenByDescending (card => card.GetTime); // 入手日
				break;
			case CardSort.COST:
				orderedCard = cards.OrderByDescending (card => card.Cost) // コスト
				.ThenBy (card => card.Tribe) // 属性
				.ThenByDescending (card => card.RarityType) // レアリティ
				.ThenByDescending (card => card.ReferenceNo) // リファレンスNo
				.ThenByDescending (card => card.GetTime); // 入手日
				break;
			case CardSort.SKILL1:
				// A SortNo of 0 is replaced by 100000, so those cards follow cards whose SortNo is
				// positive and below 100000. For example, SortNo values 5, 0 and 12 end up ordered
				// 5, 12, 0.
				orderedCard = cards.OrderBy (card => card.Skill_Primary.SortNo != 0 ? card.Skill_Primary.SortNo : 100000) // スキルソートNo
				.ThenByDescending (card => card.Skill_Primary.Level) // スキルレベル
				.ThenBy (card => card.Tribe) // 属性
				.ThenByDescending (card => card.RarityType) // レアリティ
				.ThenByDescending (card => card.ReferenceNo); // リファレンスNo
				break;
			case CardSort.SKILL2:
				// Same mapping of 0 to 100000 as SKILL1, applied to the secondary skill.
				orderedCard = cards.OrderBy (card => card.Skill_Secondary.SortNo != 0 ? card.Skill_Secondary.SortNo : 100000) // スキルソートNo (コンボスキル用)
				.ThenByDescending (card => card.Skill_Secondary.Level) // スキルレベル (コンボスキル用)
				.ThenBy (card => card.Tribe) // 属性
				.ThenByDescending (card => card.RarityType) // レアリティ
				.ThenByDescending (card => card.ReferenceNo); // リファレンスNo
				break;
			case CardSort.REF_NO:
				orderedCard = cards.OrderBy (card => card.ReferenceNo) // 図鑑順
				.ThenBy (card => card.Tribe) // 属性
				.ThenByDescending (card => card.RarityType) // レアリティ
				.ThenByDescending (card => card.GetTime); // 入手日
				break;
			case CardSort.REVERSE_COIN:
				orderedCard = cards.OrderBy (card => card.SaleReverseCoin) // ツクモコイン
				.ThenBy (card => card.Tribe) // 属性
				.ThenByDescending (card => card.RarityType) // レアリティ
				.ThenByDescending (card => card.ReferenceNo) // リファレンスNo
				.ThenByDescending (card => card.GetTime); // 入手日
				break;
			// Modes with no case here, including the PURCHASE_ modes, log a warning and get back
			// the very list instance that was passed in.
			default:
				Debug.LogWarning ("何もしない > CardSort: " + sort);
				break;
			}

			// The null check lets the default case return the input unchanged. Every other case
			// returns a new list.
			return orderedCard != null ? orderedCard.ToList () : cards;
		}

		/// <summary>
		/// Builds each order by repeated stable sorts, applying the least significant key first.
		/// Each result is turned into a list so the next sort starts from it. With no argument,
		/// RARITY is used.
		/// </summary>
		public static List<ImmutableCardModel> SortForDeck(List<ImmutableCardModel> cards, DeckCardSortType sort = DeckCardSortType.RARITY)
		{
			IOrderedEnumerable<ImmutableCardModel> orderedCard = null;

			if (sort == DeckCardSortType.RARITY) {
				// Final RARITY order: RarityType descending, then Tribe descending, ReferenceNo
				// descending, Level descending and GetTime descending. Tribe is descending here
				// but ascending in Sort.
				orderedCard = cards.OrderByDescending (card => card.GetTime);
				cards = orderedCard.ToList ();
				orderedCard = cards.OrderByDescending (card => card.Level);
				cards = orderedCard.ToList ();
				orderedCard = cards.OrderByDescending (card => card.ReferenceNo);
				cards = orderedCard.ToList ();
				orderedCard = cards.OrderByDescending (card => card.Tribe);
				cards = orderedCard.ToList ();
				orderedCard = cards.OrderByDescending (card => card.RarityType);
			} else if (sort == DeckCardSortType.ATK) {
				// Final ATK order: ATK descending, then Tribe, RarityType, ReferenceNo and
				// GetTime, all descending.
				orderedCard = cards.OrderByDescending (card => card.GetTime);
				cards = orderedCard.ToList ();
				orderedCard = cards.OrderByDescending (card => card.ReferenceNo);
				cards = orderedCard.ToList ();
				orderedCard = cards.OrderByDescending (card => card.RarityType);
				cards = orderedCard.ToList ();
				orderedCard = cards.OrderByDescending (card => card.Tribe);
				cards = orderedCard.ToList ();
				orderedCard = cards.OrderByDescending (card => card.ATK);
			} else if (sort == DeckCardSortType.HP) {
				// Final HP order: HP descending, then Tribe, RarityType, ReferenceNo and GetTime,
				// all descending.
				orderedCard = cards.OrderByDescending (card => card.GetTime);
				cards = orderedCard.ToList ();
				orderedCard = cards.OrderByDescending (card => card.ReferenceNo);
				cards = orderedCard.ToList ();
				orderedCard = cards.OrderByDescending (card => card.RarityType);
				cards = orderedCard.ToList ();
				orderedCard = cards.OrderByDescending (card => card.Tribe);
				cards = orderedCard.ToList ();
				orderedCard = cards.OrderByDescending (card => card.HP);
			} else if (sort == DeckCardSortType.SKILL) {
				// Final SKILL order: primary skill SortNo ascending with 0 mapped to 100000, then
				// skill Level ascending, then Tribe, RarityType and ReferenceNo descending. Lower
				// skill levels come first here, whereas Sort's SKILL1 puts higher levels first.
				orderedCard = cards.OrderByDescending (card => card.ReferenceNo);
				cards = orderedCard.ToList ();
				orderedCard = cards.OrderByDescending (card => card.RarityType);
				cards = orderedCard.ToList ();
				orderedCard = cards.OrderByDescending (card => card.Tribe);
				cards = orderedCard.ToList ();
				orderedCard = cards.OrderBy (card => card.Skill_Primary.Level);
				cards = orderedCard.ToList ();
				orderedCard = cards.OrderBy (card => card.Skill_Primary.SortNo != 0 ? card.Skill_Primary.SortNo : 100000);
			} else if (sort == DeckCardSortType.COMBO) {
				// COMBO is built the same way as SKILL, using Skill_Secondary instead of
				// Skill_Primary.
				orderedCard = cards.OrderByDescending (card => card.ReferenceNo);
				cards = orderedCard.ToList ();
				orderedCard = cards.OrderByDescending (card => card.RarityType);
				cards = orderedCard.ToList ();
				orderedCard = cards.OrderByDescending (card => card.Tribe);
				cards = orderedCard.ToList ();
				orderedCard = cards.OrderBy (card => card.Skill_Secondary.Level);
				cards = orderedCard.ToList ();
				orderedCard = cards.OrderBy (card => card.Skill_Secondary.SortNo != 0 ? card.Skill_Secondary.SortNo : 100000);
			}

			// The last order in each branch has not been turned into a list yet; this call runs
			// it.
			return orderedCard.ToList ();
		}

		/// <summary>
		/// Returns the Japanese button text for a sort mode. REVERSE_COIN and
		/// PURCHASE_REVERSE_COIN_PRICE share the same label.
		/// </summary>
		public static string GetSortLabel(CardSort sort)
		{
			string label = string.Empty;

			switch (sort) {
			case CardSort.GETTIME:
				label = "入手順";
				break;
			case CardSort.RARITY:
				label = "レア順";
				break;
			case CardSort.ELEMENT:
				label = "属性順";
				break;
			case CardSort.ATTACK:
				label = "攻撃力順";
				break;
			case CardSort.LEVEL:
				label = "Lv順";
				break;
			case CardSort.HP:
				label = "HP順";
				break;
			case CardSort.COST:
				label = "コスト順";
				break;
			case CardSort.TYPE:
				label = "印順";
				break;
			case CardSort.SKILL1:
				label = "スキル順";
				break;
			case CardSort.SKILL2:
				label = "コンボ順";
				break;
			case CardSort.REF_NO:
				label = "図鑑順";
				break;
			case CardSort.REVERSE_COIN:
				label = "コイン順";
				break;

			//交換所用
			case CardSort.PURCHASE_FROM_TIME:
				label = "追加日";
				break;
			case CardSort.PURCHASE_TO_TIME:
				label = "交換期限";
				break;
			case CardSort.PURCHASE_REVERSE_COIN_PRICE:
				label = "コイン順";
				break;

			// A value not listed above logs an error and returns the initial string.Empty label.
			default:
				Debug.LogError ("Invalid CardSort : " + sort);
				break;
			}

			return label;
		}
	}
}
