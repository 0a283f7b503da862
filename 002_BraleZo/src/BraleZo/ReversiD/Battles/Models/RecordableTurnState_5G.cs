/*
 * Recordable form of TurnState_5G whose Clone hands CloneInternal a new RecordableTurnState_5G, so
 * copies made during state cloning keep this recordable subclass.
 */
using BraleZo.ReversiD.Battles.Models;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Skills.Effects;
using UnityEngine;

namespace BraleZo.ReversiD.Battles.Models
{
    /// <summary>
    /// リコーダブルターンステート_5G
    /// </summary>
    internal class RecordableTurnState_5G : TurnState_5G
    {
        public RecordableTurnState_5G()
            : base()
        {
        }

        /// <summary>
        /// クローン
        /// </summary>
        public override TurnState Clone()
        {
            return CloneInternal(new RecordableTurnState_5G());
        }
    }
}
