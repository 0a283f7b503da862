using UnityEngine;
/// <summary>
/// OK is 0; each other member names why a card can't be chosen.
/// </summary>
public enum CardDisableReason : int
{
	OK,
	BUSY,
	PROTECTED,
	MAX_LEVEL,
	MAX_COST,
	SAME_CARD_LIMIT,
	POWERUP_TARGET,
	EVOLUTION_TARGET,
	SHORT_GOLD,
	MAX_SELECTED,
	LEADER,
	DECK,
	MISMATCH_ITEM,
	FAVORITE,
	DECK_MASTER,
	REINFORCE_CARDTYPE,
	USELESS,
}
