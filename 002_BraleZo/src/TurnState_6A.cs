/*
 * Turn state "6A" resets the undead region, keeps only those of its invoking skills that can fire
 * now, runs them, and hands each one on to state "3F". HasToBeExec fills visitor.Invoked_6A, which
 * Exec then reads, so the two must run in that order; the presentation step is empty.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UniLinq;

using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Skills;
using BraleZo.ReversiD.Utils;

using ModelVisitor = BraleZo.ReversiD.Models.ModelVisitor;
using PresentationVisitor = BraleZo.ReversiD.Presentations.PresentationVisitor;

/// <summary>
/// アンデッド（スキル）
/// </summary>
class TurnState_6A : TurnState
{
    public TurnState_6A()
        : base("6A", "アンデッド（スキル）")
    {
        IsConditional = true;
    }

    internal override bool HasToBeExec(RoutingVisitor visitor, ModelVisitor mVisitor)
    {
        // アンデッドの陣をリセットする
        mVisitor.ResetUndeadRegion();

        // 利用可能な駒スキルを絞り込む
        visitor.Invoked_6A = InvokingSkills.Where(skill => skill.CanInvoke(mVisitor, visitor)).ToList();

        // An empty filtered list means there is nothing to run, so the state reports false.
        return visitor.Invoked_6A.Count > 0;
    }

    internal override void Exec(RoutingVisitor visitor, ModelVisitor mVisitor, TurnStateMachine stateMachine)
    {
        // 利用可能な駒スキルを実行する
        visitor.Invoked_6A.ForEach(skill =>
        {
            skill.Invoke(skill, mVisitor, stateMachine);
            // The Contains check keeps state 3F's skill list free of duplicates if the same skill
            // instance arrives here again.
            if (!stateMachine.GetState("3F").InvokingSkills.Contains(skill)) stateMachine.GetState("3F").InvokingSkills.Add(skill);
        });

        // ドレインの回復量と毒化の判定
        mVisitor.UpdateDrainHealToPoison();
    }

    internal override IEnumerator Presentation(RoutingVisitor visitor, ModelVisitor modelVisitor, PresentationVisitor pVisitor, TurnStateMachine stateMachine)
    {
        return Routine2.Empty();
    }

    public override TurnState Clone()
    {
        return CloneInternal(new TurnState_6A());
    }
}
