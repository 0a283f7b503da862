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
	// The reasons the power-up and deck-assist checks give, and other names for OK (no reason).
	MAX_SKILL_RATE,
	MAX_COMBO_SKILL_RATE,
	MAX_ALL_SKILL_RATE,
	MISMATCH_SKILL,
	TRIBE,
	NONE = OK,
	AVAILABLE = OK,
	USABLE = OK,
}
