/*
 * Recordable form of TurnState_9A. Clone gives CloneInternal a new RecordableTurnState_9A as the
 * target, so the cloned state keeps this recordable type.
 */
using BraleZo.ReversiD.Battles.Models;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Skills.Effects;
using UnityEngine;

namespace BraleZo.ReversiD.Battles.Models
{
    /// <summary>
    /// リコーダブルターンステート_9A
    /// </summary>
    internal class RecordableTurnState_9A : TurnState_9A
    {
        public RecordableTurnState_9A()
            : base()
        {
        }

        /// <summary>
        /// クローン
        /// </summary>
        public override TurnState Clone()
        {
            return CloneInternal(new RecordableTurnState_9A());
        }
    }
}
