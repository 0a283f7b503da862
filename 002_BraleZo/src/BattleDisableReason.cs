using UnityEngine;
/// <summary>
/// OK is 0, so a default value means battle is allowed, and any non-zero value names the reason it
/// is blocked.
/// </summary>
public enum BattleDisableReason : int
{
	OK,
	MAX_BOX_SLOT,
	STAMINA_SHORT,
	STAMINA_CONSUMED,
	EXIST_UNCOMPLETE_CPU_BATTLE,
	PVP_PENALTY_NOW,
	PVP_PENALTY_RESULT,
	// The battle screens compare the reason with these names for OK.
	NONE = OK,
	NO_ERROR = OK,
}
