/*
 * Applies the opposite side's non-aura DEBUFF skills that have IsKeep set and pass CanInvoke.
 * There is no HasToBeExec override here, so whether the state runs is decided by the base class.
 * The list is filtered and invoked inside Exec and stored in Invoked_2F only afterward, then
 * back-stage buff info is refreshed.
 */
using System;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Utils;
using UnityEngine;
using UniLinq;

internal class TurnState_2F : TurnState
{
    public TurnState_2F() : base("2F", "デバフ(スキル)")
    {
        IsConditional = true;
    }

    internal override void Exec(RoutingVisitor visitor, ModelVisitor mVisitor, TurnStateMachine stateMachine)
    {
        var invoked = InvokingSkills.Where(skill =>
        {
            return
                skill.Type == SkillType.DEBUFF &&
                skill.IsAura == false &&
                skill.IsKeep == true &&
                skill.Region == BattleUtils.InvertRegion(mVisitor.TurnRegion) &&
                skill.CanInvoke(mVisitor, visitor)
                ;
        })
                    .ToList();
        invoked.ForEach(skill =>
        {
            skill.Invoke(skill, mVisitor, stateMachine);
        });

        visitor.Invoked_2F = invoked;

        mVisitor.UpdateBackStageBuffInfo();
    }

    public override TurnState Clone()
    {
        return CloneInternal(new TurnState_2F());
    }
}
