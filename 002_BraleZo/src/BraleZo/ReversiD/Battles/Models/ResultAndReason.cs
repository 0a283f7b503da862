/*
 * Pairs a battle result with its end reason; HasResult is true whenever Result is anything other
 * than UNKNOWN.
 */
using BraleZo.ReversiD.Common;

namespace BraleZo.ReversiD.Battles.Models
{
    public struct ResultAndReason
    {
        public BattleResult Result { get; set; }
        public BattleEndReason Reason { get; set; }

        public bool HasResult
        {
            get
            {
                return Result != BattleResult.UNKNOWN;
            }
        }
    }
}
