/*
 * Turn state "7E" closes the attack damage step: on a non-pass turn Exec marks every skill in
 * KillingSkills dead and removes the piece protections and piece counters recorded as failed, and
 * Presentation plays the opponent damage routine.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UniLinq;

using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Presentations;
using BraleZo.ReversiD.Skills;
using BraleZo.ReversiD.Utils;

using ModelVisitor = BraleZo.ReversiD.Models.ModelVisitor;
using PresentationVisitor = BraleZo.ReversiD.Presentations.PresentationVisitor;

/// <summary>
/// 相手HPバー更新（ダメージ）
/// </summary>
class TurnState_7E : TurnState
{
    public TurnState_7E()
        : base("7E", "相手HPバー更新（ダメージ）")
    {
    }

    internal override void Exec(RoutingVisitor visitor, ModelVisitor mVisitor, TurnStateMachine stateMachine)
    {
        // パスの場合は処理しない
        if (mVisitor.IsPassTraverse) return;

        // 消費されるスキルを無効化する
        KillingSkills.ForEach(skill => skill.IsDead = true);

        // 失敗した駒防御、駒カウンターを除去する
        visitor.RemoveFailedPieceProtections();
        // Both removals come after KillingSkills is cleared out, and neither runs on a pass.
        visitor.RemoveFailedPieceCounters();
    }

    internal override IEnumerator Presentation(RoutingVisitor visitor, ModelVisitor modelVisitor, PresentationVisitor pVisitor, TurnStateMachine stateMachine)
    {
        // A pass gets an empty routine, matching the early return in Exec; otherwise the damage
        // routine is handed to Routine2.Lazy as a lambda instead of being built here.
        return modelVisitor.IsPassTraverse ? Routine2.Empty()
            : Routine2.Lazy(() => BattlePresentation.OpponentDMGByATK(pVisitor, visitor, modelVisitor));
    }

    public override TurnState Clone()
    {
        return CloneInternal(new TurnState_7E());
    }
}
