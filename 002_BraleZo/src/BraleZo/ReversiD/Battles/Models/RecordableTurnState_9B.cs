/*
 * Recordable form of TurnState_9B. Clone hands a fresh RecordableTurnState_9B to the base
 * CloneInternal, so a copied state is again of this recordable type.
 */
using BraleZo.ReversiD.Battles.Models;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Skills.Effects;
using UnityEngine;

namespace BraleZo.ReversiD.Battles.Models
{
    /// <summary>
    /// リコーダブルターンステート_9B
    /// </summary>
    internal class RecordableTurnState_9B : TurnState_9B
    {
        public RecordableTurnState_9B()
            : base()
        {
        }

        /// <summary>
        /// クローン
        /// </summary>
        public override TurnState Clone ()
        {
            return CloneInternal (new RecordableTurnState_9B ());
        }
    }
}
