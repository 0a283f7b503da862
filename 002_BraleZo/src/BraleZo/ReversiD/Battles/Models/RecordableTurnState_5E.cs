/*
 * Recordable form of TurnState_5E. Clone gives CloneInternal a new RecordableTurnState_5E as the
 * target, so the cloned state keeps this recordable type.
 */
using BraleZo.ReversiD.Battles.Models;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Skills.Effects;
using UnityEngine;

namespace BraleZo.ReversiD.Battles.Models
{
    /// <summary>
    /// リコーダブルターンステート_5E
    /// </summary>
    internal class RecordableTurnState_5E : TurnState_5E
    {
        public RecordableTurnState_5E()
            : base()
        {
        }

        /// <summary>
        /// クローン
        /// </summary>
        public override TurnState Clone()
        {
            return CloneInternal(new RecordableTurnState_5E());
        }
    }
}
