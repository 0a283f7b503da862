/*
 * Snapshot modes, either recording or recovering, with UNKNOWN as the first value.
 */
namespace BraleZo.ReversiD.Models
{
    public enum SnapShootMode
    {
        UNKNOWN,
        RECORD,
        RECOVERY,
    }
}
