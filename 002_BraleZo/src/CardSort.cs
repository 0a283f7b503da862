/*
 * Card sort keys whose int values follow declaration order, from UNKNOWN 0 to PLUS 19.
 */
using UnityEngine;
public enum CardSort : int
{
	UNKNOWN,
	GETTIME,
	RARITY,
	ELEMENT,
	ATTACK,
	LEVEL,
	HP,
	SKILL1,
	SKILL2,
	COST,
	TYPE,
	REF_NO,
	SKILL_AND_COMBO,
	REVERSE_COIN,
	PURCHASE_FROM_TIME,
	PURCHASE_TO_TIME,
	PURCHASE_REVERSE_COIN_PRICE,
	FAVORITE,
	ROOT_CARD_ID,
	PLUS,
}
