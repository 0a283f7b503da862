/*
 * Hands out a CardSortInfo for each card box screen and state, caching it by persistence key, so a
 * repeated request returns the same instance with its current sort. Each screen getter maps a
 * CardBoxStateType to a key and one of the static sort lists. Unsupported states log an error and
 * return null, so callers must check for null. The first entry of each list becomes that box's
 * default sort, because CardSortInfo takes List[0] as DefaultCardSort.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BraleZo.ReversiD.Main.Models
{
	public static class CardSortInfoFactory
	{
		/// <summary>
		/// Static, so it lives as long as the app. Every screen-and-state pair has its own key, and
		/// entries are never removed.
		/// </summary>
		static Dictionary<string, CardSortInfo> mTable = new Dictionary<string, CardSortInfo>();

		/// <summary>
		/// GETTIME comes first, so it is the default for every box built from this list. A sort
		/// value not in the list is replaced with that default by the CardSortInfo setter.
		/// </summary>
		public static readonly List<CardSort> NORMAL = new List<CardSort>()
		{
			CardSort.GETTIME,
			CardSort.RARITY,
			CardSort.ELEMENT,
			CardSort.TYPE,
			CardSort.LEVEL,
			CardSort.HP,
			CardSort.ATTACK,
			CardSort.PLUS,
			CardSort.COST,
			CardSort.SKILL1,
			CardSort.SKILL2,
			CardSort.FAVORITE,
			CardSort.ROOT_CARD_ID,
		};

		/// <summary>
		/// Same as NORMAL without TYPE and PLUS; the default is still GETTIME.
		/// </summary>
		public static readonly List<CardSort> REINFORCE = new List<CardSort>()
		{
			CardSort.GETTIME,
			CardSort.RARITY,
			CardSort.ELEMENT,
			CardSort.LEVEL,
			CardSort.HP,
			CardSort.ATTACK,
			CardSort.COST,
			CardSort.SKILL1,
			CardSort.SKILL2,
			CardSort.FAVORITE,
			CardSort.ROOT_CARD_ID,
		};

		/// <summary>
		/// Same as NORMAL without ELEMENT. HELPER_EDIT_REINFORCE below likewise drops ELEMENT from
		/// REINFORCE.
		/// </summary>
		public static readonly List<CardSort> HELPER_EDIT_NORMAL = new List<CardSort>()
		{
			CardSort.GETTIME,
			CardSort.RARITY,
			CardSort.TYPE,
			CardSort.LEVEL,
			CardSort.HP,
			CardSort.ATTACK,
			CardSort.PLUS,
			CardSort.COST,
			CardSort.SKILL1,
			CardSort.SKILL2,
			CardSort.FAVORITE,
			CardSort.ROOT_CARD_ID,
		};

		public static readonly List<CardSort> HELPER_EDIT_REINFORCE = new List<CardSort>()
		{
			CardSort.GETTIME,
			CardSort.RARITY,
			CardSort.LEVEL,
			CardSort.HP,
			CardSort.ATTACK,
			CardSort.COST,
			CardSort.SKILL1,
			CardSort.SKILL2,
			CardSort.FAVORITE,
			CardSort.ROOT_CARD_ID,
		};

		/// <summary>
		/// ELEMENT is both the default and the only allowed sort here, so any other value set on
		/// the info falls back to ELEMENT.
		/// </summary>
		public static readonly List<CardSort> EVOLUTION_NEED_ITEM = new List<CardSort>()
		{
			CardSort.ELEMENT,
		};

		public static readonly List<CardSort> POWERUP_MATERIAL_SAME_SKILL = new List<CardSort>()
		{
			CardSort.ELEMENT,
		};

		/// <summary>
		/// RARITY comes first, so it is the default for a box built from this list.
		/// </summary>
		public static readonly List<CardSort> SHOP = new List<CardSort>()
		{
			CardSort.RARITY,
			CardSort.ELEMENT,
			CardSort.PURCHASE_TO_TIME,
			CardSort.PURCHASE_FROM_TIME,
			CardSort.PURCHASE_REVERSE_COIN_PRICE,
		};

		/// <summary>
		/// The lookup uses the key only. When the key already exists, the list argument is ignored
		/// and the stored info is returned, so a key keeps the list it was first created with.
		/// </summary>
		static CardSortInfo Create(string key, List<CardSort> list)
		{
			if (mTable.ContainsKey(key))
			{
				return mTable[key];
			}
			var info = new CardSortInfo(key, list);
			mTable[key] = info;
			return info;
		}

		public static CardSortInfo GetDeckCardBox(CardBoxStateType type)
		{
			switch (type)
			{
				case CardBoxStateType.NORMAL:
					return Create("deck_normal", NORMAL);

				case CardBoxStateType.REINFORCE:
					// The NORMAL and REINFORCE states get separate keys, so each keeps its own
					// saved sort.
					return Create("deck_reinforce", REINFORCE);

				// Other states return null after logging instead of throwing.
				default:
					Debug.LogError("Invalid type." + type);
					return null;
			}
		}

		public static CardSortInfo GetPowerUpCardBox(CardBoxStateType type)
		{
			switch (type)
			{
				case CardBoxStateType.NORMAL:
					return Create("powerup_normal", NORMAL);

				case CardBoxStateType.REINFORCE:
					return Create("powerup_reinforce", REINFORCE);

				default:
					Debug.LogError("Invalid type." + type);
					return null;
			}
		}

		public static CardSortInfo GetPowerUpMaterialCardBox(CardBoxStateType type)
		{
			switch (type)
			{
				case CardBoxStateType.NORMAL:
					return Create("powerup_material_normal", NORMAL);

				case CardBoxStateType.REINFORCE:
					return Create("powerup_material_reinforce", REINFORCE);

                // Only the material box accepts SAME_SKILL, and that box can sort by ELEMENT
                // alone.
                case CardBoxStateType.SAME_SKILL:
                    return Create("powerup_material_sameskill", POWERUP_MATERIAL_SAME_SKILL);

                default:
					Debug.LogError("Invalid type." + type);
					return null;
			}
		}

		public static CardSortInfo GetEvolutionCardBox(CardBoxStateType type)
		{
			switch (type)
			{
				case CardBoxStateType.NORMAL:
					return Create("evolution_normal", NORMAL);

				case CardBoxStateType.REINFORCE:
					return Create("evolution_reinforce", REINFORCE);

				default:
					Debug.LogError("Invalid type." + type);
					return null;
			}
		}

		/// <summary>
		/// Takes no state type; one shared info serves the evolution item box.
		/// </summary>
		public static CardSortInfo GetEvolutionNeedItemCardBox()
		{
			return Create("evolution_need_item", EVOLUTION_NEED_ITEM);
		}

		public static CardSortInfo GetPosessionCardBox(CardBoxStateType type)
		{
			switch (type)
			{
				case CardBoxStateType.NORMAL:
					return Create("posession_normal", NORMAL);

				case CardBoxStateType.REINFORCE:
					return Create("posession_reinforce", REINFORCE);

				default:
					Debug.LogError("Invalid type." + type);
					return null;
			}
		}

		public static CardSortInfo GetSaleCardBox(CardBoxStateType type)
		{
			switch (type)
			{
				case CardBoxStateType.NORMAL:
					return Create("sale_normal", NORMAL);

				case CardBoxStateType.REINFORCE:
					return Create("sale_reinforce", REINFORCE);

				default:
					Debug.LogError("Invalid type." + type);
					return null;
			}
		}

		public static CardSortInfo GetHelperCardBox(CardBoxStateType type)
		{
			switch (type)
			{
				// Only the helper box uses the HELPER_EDIT lists.
				case CardBoxStateType.NORMAL:
					return Create("helper_normal", HELPER_EDIT_NORMAL);

				case CardBoxStateType.REINFORCE:
					return Create("helper_reinforce", HELPER_EDIT_REINFORCE);

				default:
					Debug.LogError("Invalid type." + type);
					return null;
			}
		}

		public static CardSortInfo GetFavoriteCardBox(CardBoxStateType type)
		{
			switch (type)
			{
				case CardBoxStateType.NORMAL:
					return Create("favorite_normal", NORMAL);

				case CardBoxStateType.REINFORCE:
					return Create("favorite_reinforce", REINFORCE);

				default:
					Debug.LogError("Invalid type." + type);
					return null;
			}
		}
	}
}
