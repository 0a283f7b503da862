/*
 * Decides and runs a conditional battle step that reacts to the current turn with four kinds of
 * skill: protections and counter traps owned by the side opposite the turn region, and piece
 * counters and piece counter traps taken from InvokingSkills through their FlippedSelf condition.
 * HasToBeExec must run first, because it stores the four lists on the RoutingVisitor that Exec and
 * Presentation then read. Exec invokes protections, stops if the opponent's HP has reached zero,
 * and otherwise fires each counter kind once and marks it dead. Presentation queues counter and
 * piece counter effects and returns a routine that plays the protection displays together.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using BraleZo.ReversiD.Skills;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Battles.Presentations;
using BraleZo.ReversiD.Common;

namespace BraleZo.ReversiD.Battles.Models
{
    internal class TurnState_5D : TurnState
    {
        public TurnState_5D() : base("5D", "全体防御（通常攻撃）、カウンター罠（通常攻撃）、駒カウンター（通常攻撃）、駒カウンター罠（通常攻撃）")
        {
            IsConditional = true;
        }

        internal override bool HasToBeExec(RoutingVisitor visitor, ModelVisitor mVisitor)
        {
            if (mVisitor.IsPassTraverse)
            {
                return false;
            }

            // In a clock bomb traversal this step goes on only when step 5F has already stored a
            // non-empty Invoked_5F in the same traversal.
            if (mVisitor.IsClockBombTraverse && (visitor.Invoked_5F == null || visitor.Invoked_5F.Count == 0))
            {
                return false;
            }

            // Protections and counter traps are looked up on the side opposite the turn region.
            var invokingRegion = mVisitor.TurnRegion.InvertRegion();

            // Skills with a FlippedSelf condition are left out here because the piece counter
            // lists below collect them. Skills using BySkillDamaged are also left out. During a
            // clock bomb traversal, only skills whose calc method is ByTotalDamaged are kept.
            visitor.Invoked_5D_Protections = GetSkill(invokingRegion ,SkillVerificationType.PR_S)
                .Where(skill => skill.GetSkillCondition<FlippedSelf>() == null
                             && skill.GetSkillCalcMethod<BySkillDamaged>() == null
                             && skill.CanInvoke(mVisitor, visitor)
                             && (!mVisitor.IsClockBombTraverse || skill.GetSkillCalcMethod<ByTotalDamaged>() != null))
                .ToList();

            visitor.Invoked_5D_CounterTraps = GetSkill(invokingRegion, SkillVerificationType.CTR_T)
                .Where(skill => skill.GetSkillCondition<FlippedSelf>() == null
                             && skill.GetSkillCalcMethod<BySkillDamaged>() == null
                             && skill.CanInvoke(mVisitor, visitor)
                             && (!mVisitor.IsClockBombTraverse || skill.GetSkillCalcMethod<ByTotalDamaged>() != null))
                .ToList();

            // Keeps only the skills whose FlippedSelf condition allows them to fire now. Both
            // piece counter lists below are cut from this shared list.
            var invokingSkills = InvokingSkills
                                    .Where(skill =>
                                    {
                                        var cond = skill.GetSkillCondition<FlippedSelf>();
                                        return cond != null && cond.CanInvoke(skill, mVisitor, visitor, false);
                                    }).ToList();

            var invokingPieceCounterSkills = invokingSkills.Where(skill => SkillUtils.SkillVerification(skill, SkillVerificationType.CTR_S) && skill.GetSkillCalcMethod<BySkillDamaged>() == null).ToList();
            visitor.Invoked_5D_PieceCounters = invokingPieceCounterSkills.Where(skill => skill.CanInvoke(mVisitor, visitor)).ToList();
            // Piece counters of type CTR_S that fail CanInvoke are recorded as failed rather than
            // silently dropped.
            visitor.AddFailedPieceCounter(invokingPieceCounterSkills.Except(visitor.Invoked_5D_PieceCounters).ToList());


            var invokingPieceCounterTrapSkills = invokingSkills.Where(skill => SkillUtils.SkillVerification(skill, SkillVerificationType.CTR_T) && skill.GetSkillCalcMethod<BySkillDamaged>() == null).ToList();
            visitor.Invoked_5D_PieceCounterTraps = invokingPieceCounterTrapSkills.Where(skill => skill.CanInvoke(mVisitor, visitor)).ToList();
            // Successful piece counters and piece counter traps are registered together. Failed
            // traps are recorded after them.
            visitor.AddPieceCounter(visitor.Invoked_5D_PieceCounters);
            visitor.AddPieceCounter(visitor.Invoked_5D_PieceCounterTraps);
            visitor.AddFailedPieceCounter(invokingPieceCounterTrapSkills.Except(visitor.Invoked_5D_PieceCounterTraps).ToList());

            return visitor.Invoked_5D_Protections.Count > 0
                || visitor.Invoked_5D_CounterTraps.Count > 0
                || visitor.Invoked_5D_PieceCounters.Count > 0
                || visitor.Invoked_5D_PieceCounterTraps.Count > 0;
        }

        internal override void Exec(RoutingVisitor visitor, ModelVisitor mVisitor, TurnStateMachine stateMachine)
        {
            visitor.Invoked_5D_Protections.ForEach(skill => skill.Invoke(skill, mVisitor, stateMachine));

            // If the protections left the opponent at zero HP or below, no counter of any kind is
            // invoked.
            if (mVisitor.Opponent_CurrentHP <= 0) { return; }

            visitor.Invoked_5D_CounterTraps.ForEach(skill =>
            {
                skill.Invoke(skill, mVisitor, stateMachine);
                // Counter traps are one-shot. Setting IsDead after the invoke spends each one.
                skill.IsDead = true;
            });

            visitor.Invoked_5D_PieceCounters.ForEach(skill =>
            {
                skill.Invoke(skill, mVisitor, stateMachine);
                skill.IsDead = true;
            });

            visitor.Invoked_5D_PieceCounterTraps.ForEach(skill =>
            {
                skill.Invoke(skill, mVisitor, stateMachine);
                skill.IsDead = true;
            });
        }

        internal override IEnumerator Presentation(RoutingVisitor visitor, ModelVisitor modelVisitor, PresentationVisitor pVisitor, TurnStateMachine stateMachine)
        {
            // The counter presentation is requested only when some counter fired and the opponent
            // still has HP above zero.
            if (visitor.Invoked_5D_CounterTraps.Count > 0 || visitor.Invoked_5D_PieceCounters.Count > 0 || visitor.Invoked_5D_PieceCounterTraps.Count > 0)
            {
                if (modelVisitor.Opponent_CurrentHP > 0)
                {
                    pVisitor.SetReqCounterPresentation(ProtectionType.ATK);
                }
            }

            // These calls run as soon as Presentation is called, because the method returns a
            // routine instead of yielding. They queue traps first, then piece counters, then
            // counter traps.
            visitor.Invoked_5D_PieceCounterTraps.ForEach(skill => BattlePresentation.PieceCounter(pVisitor, modelVisitor, visitor, skill, ProtectionType.ATK));
            visitor.Invoked_5D_PieceCounters.ForEach(skill => BattlePresentation.PieceCounter(pVisitor, modelVisitor, visitor, skill, ProtectionType.ATK));
            visitor.Invoked_5D_CounterTraps.ForEach(skill => BattlePresentation.CounterTrap(pVisitor, modelVisitor, skill, ProtectionType.ATK));

            // Only the protection displays are part of the returned routine, and they all play at
            // the same time.
            return Routine2.Parallel(
                Routine2.Parallel(visitor.Invoked_5D_Protections.Select(skill => BattlePresentation.Protection(pVisitor, modelVisitor, skill))) // 防御表示
            );
        }

        public override TurnState Clone()
        {
            return CloneInternal(new TurnState_5D());
        }
    }
}
