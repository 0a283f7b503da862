/*
 * Recovery modes for resuming a battle, including a mode that ignores history.
 */
namespace BraleZo.ReversiD.Models
{
    public enum RecoveryState
    {
        NO_NEED_RECOVERY,
        NORMAL_RECOVERING,
        RETRY_RECOVERING,
        NEXT_BATTLE_RECOVERING,
        NOUSE_HISTORY
    }
}
