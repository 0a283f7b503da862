/*
 * Recordable form of TurnState_5A. Clone hands a fresh RecordableTurnState_5A to the base
 * CloneInternal, so a copied state is again of this recordable type.
 */
using BraleZo.ReversiD.Battles.Models;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Skills.Effects;
using UnityEngine;

namespace BraleZo.ReversiD.Battles.Models
{
    /// <summary>
    /// リコーダブルターンステート_5A
    /// </summary>
    internal class RecordableTurnState_5A : TurnState_5A
    {
        public RecordableTurnState_5A()
            : base()
        {
        }

        /// <summary>
        /// クローン
        /// </summary>
        public override TurnState Clone ()
        {
            return CloneInternal (new RecordableTurnState_5A ());
        }
    }
}
