/*
 * Recordable form of TurnState_4J. Clone gives CloneInternal a new RecordableTurnState_4J as the
 * target, so the cloned state keeps this recordable type.
 */
using BraleZo.ReversiD.Battles.Models;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Skills.Effects;
using UnityEngine;

namespace BraleZo.ReversiD.Battles.Models
{
    /// <summary>
    /// リコーダブルターンステート_4J
    /// </summary>
    internal class RecordableTurnState_4J : TurnState_4J
    {
        public RecordableTurnState_4J()
            : base()
        {
        }

        /// <summary>
        /// クローン
        /// </summary>
        public override TurnState Clone()
        {
            return CloneInternal(new RecordableTurnState_4J());
        }
    }
}
