/*
 * Recordable form of TurnState_7D whose Clone hands CloneInternal a new RecordableTurnState_7D, so
 * cloned states keep this recordable type.
 */
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Skills.Effects;
using UnityEngine;

namespace BraleZo.ReversiD.Battles.Models
{
    /// <summary>
    /// リコーダブルターンステート_7D
    /// </summary>
    internal class RecordableTurnState_7D : TurnState_7D
    {
        public RecordableTurnState_7D()
            : base()
        {
        }

        /// <summary>
        /// クローン
        /// </summary>
        public override TurnState Clone()
        {
            return CloneInternal(new RecordableTurnState_7D());
        }
    }
}
