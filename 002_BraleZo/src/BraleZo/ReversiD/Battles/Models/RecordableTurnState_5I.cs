/*
 * Subclass of TurnState_5I that only forwards its constructor and overrides nothing, so all its
 * behavior, Clone included, comes from TurnState_5I.
 */
using BraleZo.ReversiD.Battles.Models;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Skills.Effects;
using UnityEngine;

namespace BraleZo.ReversiD.Battles.Models
{
    /// <summary>
    /// リコーダブルターンステート_5I
    /// </summary>
    internal class RecordableTurnState_5I : TurnState_5I
    {
        public RecordableTurnState_5I()
            : base()
        {
        }
    }
}
