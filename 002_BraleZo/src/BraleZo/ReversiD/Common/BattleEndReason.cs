/*
 * Reasons a battle ended, from empty HP to giving up; UNKNOWN is zero.
 */
namespace BraleZo.ReversiD.Common
{
	public enum BattleEndReason{
		UNKNOWN,
		EMPTY_HP,
		COMPLETE_OCCUPATION,
		HP_DIFF,
		PIECES_DIFF,
		HAS_INITIATIVE,
		GIVEUP
	}
}
