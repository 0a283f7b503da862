/*
 * Recordable form of TurnState_5C. Clone gives CloneInternal a new RecordableTurnState_5C as the
 * target, so the cloned state keeps this recordable type.
 */
using BraleZo.ReversiD.Battles.Models;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Skills.Effects;
using UnityEngine;

namespace BraleZo.ReversiD.Battles.Models
{
    /// <summary>
    /// リコーダブルターンステート_5C
    /// </summary>
    internal class RecordableTurnState_5C : TurnState_5C
    {
        public RecordableTurnState_5C()
            : base()
        {
        }

        /// <summary>
        /// クローン
        /// </summary>
        public override TurnState Clone ()
        {
            return CloneInternal (new RecordableTurnState_5C ());
        }
    }
}
