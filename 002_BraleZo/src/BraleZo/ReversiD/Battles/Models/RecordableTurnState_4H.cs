/*
 * Recordable form of TurnState_4H. Clone hands a fresh RecordableTurnState_4H to the base
 * CloneInternal, so a copied state is again of this recordable type.
 */
using BraleZo.ReversiD.Battles.Models;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Skills.Effects;
using UnityEngine;

namespace BraleZo.ReversiD.Battles.Models
{
    /// <summary>
    /// リコーダブルターンステート_4H
    /// </summary>
    internal class RecordableTurnState_4H : TurnState_4H
    {
        public RecordableTurnState_4H()
            : base()
        {
        }

        /// <summary>
        /// クローン
        /// </summary>
        public override TurnState Clone()
        {
            return CloneInternal(new RecordableTurnState_4H());
        }
    }
}
