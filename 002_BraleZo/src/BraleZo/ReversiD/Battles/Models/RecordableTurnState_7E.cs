/*
 * Recordable form of TurnState_7E whose Clone hands CloneInternal a new RecordableTurnState_7E, so
 * cloned states keep this recordable type.
 */
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Skills.Effects;
using UnityEngine;

namespace BraleZo.ReversiD.Battles.Models
{
    /// <summary>
    /// リコーダブルターンステート_7E
    /// </summary>
    internal class RecordableTurnState_7E : TurnState_7E
    {
        public RecordableTurnState_7E()
            : base()
        {
        }

        /// <summary>
        /// クローン
        /// </summary>
        public override TurnState Clone()
        {
            return CloneInternal(new RecordableTurnState_7E());
        }
    }
}
