/*
 * Subclass of TurnState_4G that only changes cloning: Clone passes a new RecordableTurnState_4G
 * into the base CloneInternal and returns what it produces, keeping the recordable type.
 */
using BraleZo.ReversiD.Battles.Models;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Skills;
using BraleZo.ReversiD.Skills.Effects;
using UnityEngine;

namespace BraleZo.ReversiD.Battles.Models
{
    /// <summary>
    /// リコーダブルターンステート_4G
    /// </summary>
    internal class RecordableTurnState_4G : TurnState_4G
    {
        public RecordableTurnState_4G()
            : base()
        {
        }

        /// <summary>
        /// クローン
        /// </summary>
        public override TurnState Clone()
        {
            return CloneInternal(new RecordableTurnState_4G());
        }
    }
}
