using UnityEngine;
/// <summary>
/// NONE is 0, so an unset rule places no limit on entry.
/// </summary>
public enum EntryRuleType
{
	NONE,			// ルール無し
	RANK_UPPER,		// ○○から
	RANK_LOWER,		// ○○まで
	RANK_BETWEEN,	// ○○から○○まで
	CLASS_UPPER,	// ○○から
	CLASS_LOWER,	// ○○まで
	CLASS_BETWEEN,	// ○○から○○まで
};
