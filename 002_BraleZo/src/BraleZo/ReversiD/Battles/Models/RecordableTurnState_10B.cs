/*
 * Recordable form of TurnState_10B whose Clone hands CloneInternal a new RecordableTurnState_10B,
 * so copies made during state cloning keep this recordable subclass.
 */
using BraleZo.ReversiD.Battles.Models;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Skills.Effects;
using UnityEngine;

namespace BraleZo.ReversiD.Battles.Models
{
    /// <summary>
    /// リコーダブルターンステート_10B
    /// </summary>
    internal class RecordableTurnState_10B : TurnState_10B
    {
        public RecordableTurnState_10B()
            : base()
        {
        }

        /// <summary>
        /// クローン
        /// </summary>
        public override TurnState Clone ()
        {
            return CloneInternal (new RecordableTurnState_10B ());
        }
    }
}
