/*
 * Ends the draw phase. Exec marks as dead every skill in KillingSkills whose IsStarted is false,
 * and Presentation plays the effects for all auras.
 */
using System.Collections;
using System.Collections.Generic;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Presentations;
using BraleZo.ReversiD.Skills;
using BraleZo.ReversiD.Utils;
using UnityEngine;
using UniLinq;

internal class TurnState_2K : TurnState
{
    public TurnState_2K() : base("2K", "ドロー終了")
    {
    }

    /// <summary>
    /// ToList takes a snapshot of the filtered skills first, so the IsDead flags are written only
    /// after the whole filter has run.
    /// </summary>
    internal override void Exec(RoutingVisitor visitor, ModelVisitor mVisitor, TurnStateMachine stateMachine)
    {
        // スキルで起動しなかったらオーラ破棄するみたい
        KillingSkills.Where(skill => skill.IsStarted == false)
                     .ToList()
                     .ForEach(skill => skill.IsDead = true);
    }

    internal override IEnumerator Presentation(RoutingVisitor visitor, ModelVisitor modelVisitor, PresentationVisitor pVisitor, TurnStateMachine stateMachine)
    {
        return BattlePresentation.AllAurasEffects(visitor, modelVisitor);
    }

    public override TurnState Clone()
    {
        return CloneInternal(new TurnState_2K());
    }
}
