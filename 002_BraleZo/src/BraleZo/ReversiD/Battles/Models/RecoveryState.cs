/*
 * Recovery states: none needed, normal, retry, next battle, or history not used; NO_NEED_RECOVERY
 * is zero.
 */
namespace BraleZo.ReversiD.Battles.Models {
	public enum RecoveryState {
		NO_NEED_RECOVERY,
		NORMAL_RECOVERING,
		RETRY_RECOVERING,
		NEXT_BATTLE_RECOVERING,
		NOUSE_HISTORY,
	}
}
