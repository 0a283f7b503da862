/*
 * Recordable form of TurnState_5F. Clone hands a fresh RecordableTurnState_5F to the base
 * CloneInternal, so a copied state is again of this recordable type.
 */
using BraleZo.ReversiD.Battles.Models;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Skills.Effects;
using UnityEngine;

namespace BraleZo.ReversiD.Battles.Models
{
    /// <summary>
    /// リコーダブルターンステート_5F
    /// </summary>
    internal class RecordableTurnState_5F : TurnState_5F
    {
        public RecordableTurnState_5F()
            : base()
        {
        }

        /// <summary>
        /// クローン
        /// </summary>
        public override TurnState Clone()
        {
            return CloneInternal(new RecordableTurnState_5F());
        }
    }
}
