/*
 * Recordable form of TurnState_10A. Clone hands a fresh RecordableTurnState_10A to the base
 * CloneInternal, so a copied state is again of this recordable type.
 */
using BraleZo.ReversiD.Battles.Models;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Skills.Effects;
using UnityEngine;

namespace BraleZo.ReversiD.Battles.Models
{
    /// <summary>
    /// リコーダブルターンステート_10A
    /// </summary>
    internal class RecordableTurnState_10A : TurnState_10A
    {
        public RecordableTurnState_10A()
            : base()
        {
        }

        /// <summary>
        /// クローン
        /// </summary>
        public override TurnState Clone()
        {
            return CloneInternal(new RecordableTurnState_10A());
        }
    }
}
