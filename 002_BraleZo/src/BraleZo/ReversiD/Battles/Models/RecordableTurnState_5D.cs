/*
 * Recordable form of TurnState_5D. Clone hands a fresh RecordableTurnState_5D to the base
 * CloneInternal, so a copied state is again of this recordable type.
 */
using BraleZo.ReversiD.Battles.Models;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Skills.Effects;
using UnityEngine;

namespace BraleZo.ReversiD.Battles.Models
{
    /// <summary>
    /// リコーダブルターンステート_5D
    /// </summary>
    internal class RecordableTurnState_5D : TurnState_5D
    {
        public RecordableTurnState_5D()
            : base()
        {
        }

        /// <summary>
        /// クローン
        /// </summary>
        public override TurnState Clone()
        {
            return CloneInternal(new RecordableTurnState_5D());
        }
    }
}
