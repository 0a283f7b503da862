/*
 * Turn state "8F" runs the current player's healing skills and then shows them. HasToBeExec keeps
 * non-aura HEAL skills in the turn's region that are kept or listed in visitor.Invoked_AllSkills
 * and can invoke, storing them in visitor.Invoked_8F for Exec and Presentation to use.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UniLinq;

using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Presentations;
using BraleZo.ReversiD.Skills;
using BraleZo.ReversiD.Utils;

using ModelVisitor = BraleZo.ReversiD.Models.ModelVisitor;
using PresentationVisitor = BraleZo.ReversiD.Presentations.PresentationVisitor;
using SkillDisplayType = BraleZo.ReversiD.Presentations.SkillDisplayType;

/// <summary>
/// 回復（スキル）、リジェネ（スキル）
/// </summary>
class TurnState_8F : TurnState
{
    public TurnState_8F()
        : base("8F", "回復（スキル）リジェネ（スキル）")
    {
        IsConditional = true;
    }

    internal override bool HasToBeExec(RoutingVisitor visitor, ModelVisitor mVisitor)
    {
        // 自分の陣にある回復スキル。オーラは除く
        visitor.Invoked_8F = InvokingSkills.Where(skill =>
            skill.Region == mVisitor.TurnRegion &&
            skill.Type == SkillType.HEAL &&
            !skill.IsAura &&
            (skill.IsKeep || visitor.Invoked_AllSkills.Contains(skill)) &&
            skill.CanInvoke(mVisitor, visitor))
            .ToList();
        // Both conditions must hold: if HP after drain is zero or below, no heal runs even when
        // skills qualify.
        return mVisitor.Self_CurrentHP_AfterDrain > 0 && visitor.Invoked_8F.Count > 0;
    }

    internal override void Exec(RoutingVisitor visitor, ModelVisitor mVisitor, TurnStateMachine stateMachine)
    {
        // 回復スキルを使用する
        visitor.Invoked_8F.ForEach(skill =>
        {
            skill.Invoke(skill, mVisitor, stateMachine);

            // 継続しない回復スキルを消費する
            if (!skill.IsKeep && skill.IsPrimary)
            {
                // Only skills that are primary and not kept are consumed; kept or non-primary heal
                // skills stay alive.
                skill.IsDead = true;
            }
        });
    }

    internal override IEnumerator Presentation(RoutingVisitor visitor, ModelVisitor modelVisitor, PresentationVisitor pVisitor, TurnStateMachine stateMachine)
    {
        TimeKeeper timeKeeper = new TimeKeeper();
        // Skills are grouped by IsKeep in order of first appearance and the group order is then
        // reversed, so if the first skill is kept the non-kept group comes first; each group
        // becomes one heal display, all share one TimeKeeper, and only the first group gets true
        // as its last argument.
        return Routine2.Parallel(
            visitor.Invoked_8F.GroupBy(skill => skill.IsKeep).Reverse()
            .Select((skills, i) =>
                BattlePresentation.CreateHealSkillDisplay(modelVisitor, SkillDisplayPresentation.CreateSkillDisplays(skills.ToList(), modelVisitor), timeKeeper, i == 0)
            ).Cast<IEnumerator>());
    }

    public override TurnState Clone()
    {
        return CloneInternal(new TurnState_8F());
    }
}
