/*
 * Turn state "7D" gathers the opponent region's protection and counter skills that respond to the
 * current move, sorts them into six lists on the routing visitor, then applies them and plays
 * their effects. HasToBeExec builds all six lists, and also records the flipped-piece protections
 * and counters that met their flip condition but could not invoke, so they can be shown as
 * messages. Exec and Presentation read those lists afterwards, so HasToBeExec must run first. Exec
 * applies protections before counters and skips every counter once the opponent's HP has reached
 * zero.
 */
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

/// <summary>
/// 駒防御、全体防御、防御罠、駒カウンター、駒カウンター罠、カウンター罠
/// </summary>
class TurnState_7D : TurnState
{
    public TurnState_7D()
        : base("7D", "駒防御、全体防御、防御罠、駒カウンター、駒カウンター罠、カウンター罠（特殊ダメージ）")
    {
        IsConditional = true;
    }

    internal override bool HasToBeExec(RoutingVisitor visitor, ModelVisitor mVisitor)
    {
        // A pass returns false before any list on the visitor is rebuilt.
        if (mVisitor.IsPassTraverse) return false;

        // 相手の陣
        var opponentRegion = BattleUtils.InvertRegion(mVisitor.TurnRegion);

        // 反転された駒の防御スキル（条件判定のみ）
        var flippedPieceProtectionBase =
            GetSkill(opponentRegion, SkillVerificationType.PR_S)
            .Where(skill =>
            {
                // 反転条件
                var cFlipped = Skill.GetSkillCondition<FlippedSelf>(skill);
                // 反射ダメージ機構
                var mBySkillDamaged = Skill.GetSkillCalcMethod<BySkillDamaged>(skill);

                // Only the FlippedSelf condition is checked here, with false as its last argument,
                // and the skill must carry a BySkillDamaged calc method; the full CanInvoke check
                // is done in a second pass so that skills passing this step but failing CanInvoke
                // can be told apart and reported.
                return (cFlipped != null && cFlipped.CanInvoke(skill, mVisitor, visitor, false)
                    && mBySkillDamaged != null);
            })
            .ToList();

        // 反転された駒の防御スキル
        var flippedPieceProtection = flippedPieceProtectionBase.Where(skill => skill.CanInvoke(mVisitor, visitor)).ToList();
        // Skills that met the flip condition but failed CanInvoke are the Except difference of the
        // two lists, and that difference is what AddFailedPieceProtection receives.
        visitor.Invoked_7D_PieceProtections = flippedPieceProtection;

        // 反転された駒の防御スキルで、メッセージを表示するスキル
        visitor.AddFailedPieceProtection(flippedPieceProtectionBase.Except(flippedPieceProtection).ToList());

        // 防御スキル
        var protection = GetSkill(opponentRegion, SkillVerificationType.PR_S)
            .Where(skill =>
            {
                // 反転条件
                var cFlipped = Skill.GetSkillCondition<FlippedSelf>(skill);
                // 反射ダメージ機構
                var mBySkillDamaged = Skill.GetSkillCalcMethod<BySkillDamaged>(skill);

                // Plain protections are the PR_S skills without a FlippedSelf condition; unlike
                // the flipped case, a CanInvoke failure drops them outright and they are never
                // reported as failed.
                return (cFlipped == null && mBySkillDamaged != null && skill.CanInvoke(mVisitor, visitor));
            })
            .ToList();

        // 防御スキル
        visitor.Invoked_7D_Protections = protection;

        // 防御罠
        var protectionTrap = GetSkill(opponentRegion, SkillVerificationType.PR_T)
            .Where(skill =>
            {
                // 反転条件
                var cFlipped = Skill.GetSkillCondition<FlippedSelf>(skill);
                // 反射ダメージ機構
                var mBySkillDamaged = Skill.GetSkillCalcMethod<BySkillDamaged>(skill);

                // Protection traps use the same test as plain protections but are drawn from the
                // PR_T group.
                return (cFlipped == null && mBySkillDamaged != null && skill.CanInvoke(mVisitor, visitor));
            })
            .ToList();

        // 防御罠
        visitor.Invoked_7D_ProtectionTraps = protectionTrap;

        // 反転された駒のカウンタースキル（条件判定のみ）
        var flippedPieceCounterBase =
            GetSkill(opponentRegion, SkillVerificationType.CTR_S)
            .Where(skill =>
            {
                // 反転条件
                var cFlipped = Skill.GetSkillCondition<FlippedSelf>(skill);
                // 反射ダメージ機構
                var mBySkillDamaged = Skill.GetSkillCalcMethod<BySkillDamaged>(skill);

                // Same two-stage filter as the flipped piece protections, applied to the CTR_S
                // group.
                return (cFlipped != null && cFlipped.CanInvoke(skill, mVisitor, visitor, false)
                    && mBySkillDamaged != null);
            })
            .ToList();

        // 反転された駒のカウンタースキル
        var flippedPieceCounter = flippedPieceCounterBase.Where(skill => skill.CanInvoke(mVisitor, visitor)).ToList();
        // Failures from this stage go to AddFailedPieceCounter, the same call that receives the
        // failed CTR_T piece counter traps further down.
        visitor.Invoked_7D_PieceCounters = flippedPieceCounter;

        // 反転された駒のカウンタースキルで、メッセージを表示するスキル
        visitor.AddFailedPieceCounter(flippedPieceCounterBase.Except(flippedPieceCounter).ToList());

        // 全駒スキル（カウンター、カウンター罠）
        var pieceCounterTrap = GetSkill(opponentRegion, SkillVerificationType.CTR_T)
            .Where(skill =>
            {
                // 反射ダメージ機構
                var mBySkillDamaged = Skill.GetSkillCalcMethod<BySkillDamaged>(skill);
                // 反転条件
                var cFlipped = Skill.GetSkillCondition<FlippedSelf>(skill);

                // The CTR_T group is split by FlippedSelf: skills with the condition and a
                // BySkillDamaged method become piece counter traps, skills without it become
                // counterTrap below, so one CTR_T skill lands in at most one of the two lists.
                return (mBySkillDamaged != null && cFlipped != null && cFlipped.CanInvoke(skill, mVisitor, visitor, false));
            })
            .ToList();

        // 駒スキル（カウンター、カウンター罠）
        var invokePieceCounterTrap = pieceCounterTrap.Where(skill => skill.CanInvoke(mVisitor, visitor)).ToList();
        // The invokable piece counter traps are stored here and also registered through
        // AddPieceCounter, while those that failed CanInvoke are reported as failed counters.
        visitor.Invoked_7D_PieceCounterTraps = invokePieceCounterTrap;

        // 反射場に設置する駒スキル（カウンター、カウンター罠）
        visitor.AddPieceCounter(invokePieceCounterTrap);

        // スキルが失敗されて、メッセージを表示するスキル
        visitor.AddFailedPieceCounter(pieceCounterTrap.Except(invokePieceCounterTrap).ToList());

        // カウンター罠
        var counterTrap = GetSkill(opponentRegion, SkillVerificationType.CTR_T)
            .Where(skill =>
            {
                // 反転条件
                var cFlipped = Skill.GetSkillCondition<FlippedSelf>(skill);

                // Unlike every other list built here, counter traps are not required to have a
                // BySkillDamaged calc method.
                return (cFlipped == null && skill.CanInvoke(mVisitor, visitor));
            })
            .ToList();

        // カウンター罠
        visitor.Invoked_7D_CounterTraps = counterTrap;

        // 条件判定結果を返却
        if (base.HasToBeExec(visitor, mVisitor))
        {
            // The state runs only when base.HasToBeExec agrees and at least one of the six lists
            // holds a skill; if the base check says no, the lists stay filled but false is
            // returned.
            return visitor.Invoked_7D_PieceProtections != null && visitor.Invoked_7D_PieceProtections.Count > 0
                || visitor.Invoked_7D_Protections != null && visitor.Invoked_7D_Protections.Count > 0
                || visitor.Invoked_7D_ProtectionTraps != null && visitor.Invoked_7D_ProtectionTraps.Count > 0
                || visitor.Invoked_7D_PieceCounters != null && visitor.Invoked_7D_PieceCounters.Count > 0
                || visitor.Invoked_7D_PieceCounterTraps != null && visitor.Invoked_7D_PieceCounterTraps.Count > 0
                || visitor.Invoked_7D_CounterTraps != null && visitor.Invoked_7D_CounterTraps.Count > 0;
        }
        return false;
    }

    internal override void Exec(RoutingVisitor visitor, ModelVisitor mVisitor, TurnStateMachine stateMachine)
    {
        // 相手の駒、陣防御、罠（駒、防御罠の順に反映）
        if (visitor.Invoked_7D_PieceProtections != null) visitor.Invoked_7D_PieceProtections.ForEach(skill =>
        {
            skill.Invoke(skill, mVisitor, stateMachine);
            // Piece protections and protection traps are consumed by marking them dead right after
            // they are invoked.
            skill.IsDead = true;
        });
        // Plain protections are invoked without being marked dead.
        if (visitor.Invoked_7D_Protections != null) visitor.Invoked_7D_Protections.ForEach(skill => skill.Invoke(skill, mVisitor, stateMachine));
        if (visitor.Invoked_7D_ProtectionTraps != null) visitor.Invoked_7D_ProtectionTraps.ForEach(skill =>
        {
            skill.Invoke(skill, mVisitor, stateMachine);
            skill.IsDead = true;
        });

        // カウンターは相手HPが0より大きいときのみ反映する
        if (mVisitor.Opponent_CurrentHP <= 0) return;

        // 自分の駒、罠（駒の順に反映）
        if (visitor.Invoked_7D_PieceCounters != null) visitor.Invoked_7D_PieceCounters.ForEach(skill =>
        {
            // Counters run only past the HP check above, so a blow that brings the opponent to
            // zero HP triggers none of them.
            skill.Invoke(skill, mVisitor, stateMachine);
            skill.IsDead = true;
        });
        if (visitor.Invoked_7D_PieceCounterTraps != null)
        {
            // HasCounterTrapDMG is set whenever the list is non-null, whether or not it holds any
            // skill.
            visitor.HasCounterTrapDMG = true;
            visitor.Invoked_7D_PieceCounterTraps.ForEach(skill =>
            {
                skill.Invoke(skill, mVisitor, stateMachine);
                skill.IsDead = true;
            });
        }
        if (visitor.Invoked_7D_CounterTraps != null)
        {
            visitor.HasCounterTrapDMG = true;
            visitor.Invoked_7D_CounterTraps.ForEach(skill =>
            {
                skill.Invoke(skill, mVisitor, stateMachine);
                skill.IsDead = true;
            });
        }
    }

    internal override IEnumerator Presentation(RoutingVisitor visitor, ModelVisitor modelVisitor, PresentationVisitor pVisitor, TurnStateMachine stateMachine)
    {
        // Within each list the per-skill effect routines are combined by Routine2.Parallel, and
        // the resulting groups are combined again in parallel; a null list contributes
        // Routine2.Empty instead.
        return Routine2.Parallel(
            visitor.Invoked_7D_PieceProtections == null
            ? Routine2.Empty()
            : Routine2.Parallel(
                from skill in visitor.Invoked_7D_PieceProtections
                select BattlePresentation.PieceProtection(pVisitor, modelVisitor, skill)
            ),
            visitor.Invoked_7D_Protections == null
            ? Routine2.Empty()
            : Routine2.Parallel(
                from skill in visitor.Invoked_7D_Protections
                select BattlePresentation.Protection(pVisitor, modelVisitor, skill)
            ),
            visitor.Invoked_7D_ProtectionTraps == null
            ? Routine2.Empty()
            : Routine2.Parallel(
                from skill in visitor.Invoked_7D_ProtectionTraps
                select BattlePresentation.ProtectionTrap(pVisitor, modelVisitor, skill)
            ),
            visitor.Invoked_7D_PieceCounters == null
            ? Routine2.Empty()
            : Routine2.Parallel(
                from skill in visitor.Invoked_7D_PieceCounters
                select BattlePresentation.PieceCounter(pVisitor, modelVisitor, skill)
            ),
            visitor.Invoked_7D_CounterTraps == null
            ? Routine2.Empty()
            : Routine2.Parallel(
                from skill in visitor.Invoked_7D_CounterTraps
                select BattlePresentation.CounterTrap(pVisitor, modelVisitor, skill, false)
            )
        );
    }

    public override TurnState Clone()
    {
        return CloneInternal(new TurnState_7D());
    }
}
