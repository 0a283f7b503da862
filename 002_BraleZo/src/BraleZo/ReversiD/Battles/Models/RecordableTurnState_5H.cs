/*
 * Subclass of TurnState_5H that only forwards its constructor and overrides nothing, so all its
 * behavior, Clone included, comes from TurnState_5H.
 */
using BraleZo.ReversiD.Battles.Models;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Skills.Effects;
using UnityEngine;

namespace BraleZo.ReversiD.Battles.Models
{
    /// <summary>
    /// リコーダブルターンステート_5H
    /// </summary>
    internal class RecordableTurnState_5H : TurnState_5H
    {
        public RecordableTurnState_5H()
            : base()
        {
        }
    }
}
