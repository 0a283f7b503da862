/*
 * Recordable form of TurnState_8F. Clone hands a fresh RecordableTurnState_8F to the base
 * CloneInternal, so a copied state is again of this recordable type.
 */
using BraleZo.ReversiD.Battles.Models;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Skills.Effects;
using UnityEngine;

namespace BraleZo.ReversiD.Battles.Models
{
    /// <summary>
    /// リコーダブルターンステート_8F
    /// </summary>
    internal class RecordableTurnState_8F : TurnState_8F
    {
        public RecordableTurnState_8F()
            : base()
        {
        }

        /// <summary>
        /// クローン
        /// </summary>
        public override TurnState Clone ()
        {
            return CloneInternal (new RecordableTurnState_8F ());
        }
    }
}
