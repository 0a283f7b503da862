/*
 * Defines conditional battle turn states keyed "8F" to "10B" that act, in turn, on heal skills,
 * poison skills, poison auras, deadly-poison level-up, cell changes, and skills watching a
 * lifetime or clock-bomb duration. In each state, HasToBeExec filters InvokingSkills into a
 * per-state list on the RoutingVisitor and decides whether the state runs. Exec invokes that
 * stored list against the ModelVisitor, and Presentation builds a coroutine from the same list, so
 * HasToBeExec must run first each turn. TurnState_9A also hands deadly poison skills to state "9C"
 * through that state's InvokingSkills. Clone creates a fresh instance and passes it to
 * CloneInternal.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Skills;
using BraleZo.ReversiD.Battles.Presentations;
using BraleZo.ReversiD.Utils;

namespace BraleZo.ReversiD.Battles.Models {
    internal class TurnState_8F : TurnState {
        public TurnState_8F() : base("8F", "回復（スキル）リジェネ（スキル）") { IsConditional = true; }
        internal override bool HasToBeExec(RoutingVisitor visitor, ModelVisitor mVisitor) {
            // Keeps non-aura heal skills of the current turn region; a kept skill qualifies on its
            // own, while a non-kept one qualifies only if it is in Invoked_AllSkills for this
            // turn.
            visitor.Invoked_8F = InvokingSkills
                .Where((skill) => skill.Region == mVisitor.TurnRegion && skill.Type == SkillType.HEAL && !skill.IsAura && (skill.IsKeep || visitor.Invoked_AllSkills.Contains(skill)) && skill.CanInvoke(mVisitor, visitor)).ToList();
            // Checks HP after drain, so a side drained to zero or below gets no heal even when
            // heal skills qualify.
            return mVisitor.Self_CurrentHP_AfterDrain > 0 && visitor.Invoked_8F.Count > 0;
        }
        internal override void Exec(RoutingVisitor visitor, ModelVisitor mVisitor, TurnStateMachine stateMachine) {
            // Sorts the stored list in place, so both Exec and the later Presentation follow
            // invoked order.
            visitor.SortAsInvokedOrder(visitor.Invoked_8F);
            visitor.Invoked_8F.ForEach((skill) => {
                skill.Invoke(skill, mVisitor, stateMachine);
                // Only non-kept primary skills are marked dead after healing; kept skills and
                // non-primary skills stay alive.
                if (!skill.IsKeep && skill.IsPrimary) { skill.IsDead = true; }
            });
        }
        internal override IEnumerator Presentation(RoutingVisitor visitor, ModelVisitor modelVisitor, PresentationVisitor pVisitor, TurnStateMachine stateMachine) {
            // During a clock-bomb traversal, the board cell of each invoked skill fires its clock
            // view alongside the heal display; otherwise this is an empty routine.
            Routine2 clockBombRoutine = modelVisitor.IsClockBombTraverse
                ? Routine2.Parallel(visitor.Invoked_8F.Select((skill) => Battles.Views.GameBoardView.Instance.GetCellByLocation(skill.Location).FireClockView()))
                : Routine2.Empty();

            var tk = new TimeKeeper();
            // Groups skills by IsKeep and reverses the group order, giving each group its own heal
            // display that shares one TimeKeeper. Example: if a kept skill comes before a non-kept
            // one, GroupBy yields [kept, non-kept], Reverse gives [non-kept, kept], and the flag
            // is true for index 0 and false for index 1 unless IsClockBombTraverse makes it true
            // for both.
            return Routine2.Parallel(Routine2.Parallel(visitor.Invoked_8F.GroupBy(skill => skill.IsKeep).Reverse()
                .Select((skills, i) => BattlePresentation.CreateHealSkillDisplay(
                    modelVisitor, SkillDisplayPresentation.CreateSkillDisplays(skills.ToList(), modelVisitor), tk, i == 0 || modelVisitor.IsClockBombTraverse)).Cast<IEnumerator>()), clockBombRoutine);
        }

        public override TurnState Clone() {
            return CloneInternal(new TurnState_8F());
        }
    }

    internal class TurnState_9A : TurnState {
        public TurnState_9A() : base("9A", "毒（スキル）") { IsConditional = true; }
        internal override bool HasToBeExec(RoutingVisitor visitor, ModelVisitor mVisitor) {
            // Selects only kept, non-aura poison skills of the current turn region that can
            // invoke.
            visitor.Invoked_9A = InvokingSkills
                .Where(s => s.Type == SkillType.POISON && s.IsKeep && !s.IsAura && s.Region == mVisitor.TurnRegion && s.CanInvoke(mVisitor, visitor)).ToList();
            return mVisitor.Self_CurrentHP > 0 && visitor.Invoked_9A.Count > 0;
        }
        internal override void Exec(RoutingVisitor visitor, ModelVisitor mVisitor, TurnStateMachine stateMachine) {
            // During a clock-bomb traversal, state 9C is not looked up, so deadly poison is not
            // handed on for level-up.
            var st9c = mVisitor.IsClockBombTraverse ? null : stateMachine.GetState("9C");
            visitor.Invoked_9A.ForEach((skill) => {
                skill.Invoke(skill, mVisitor, stateMachine);
                // The Contains check adds each deadly poison skill to 9C at most once, even if it
                // is invoked again on later turns.
                if (st9c != null
                    && SkillUtils.IsDeadlyPoison(skill.SkillDef)
                    && !st9c.InvokingSkills.Contains(skill)) {
                    st9c.InvokingSkills.Add(skill);
                }
            });
            // Runs once after every poison skill has been invoked, not once per skill.
            mVisitor.AvoidExHeal();
        }
        internal override IEnumerator Presentation(RoutingVisitor visitor, ModelVisitor modelVisitor, PresentationVisitor pVisitor, TurnStateMachine stateMachine) {
            Routine2 clockBombRoutine = modelVisitor.IsClockBombTraverse
                ? Routine2.Parallel(visitor.Invoked_9A.Select((skill) => Battles.Views.GameBoardView.Instance.GetCellByLocation(skill.Location).FireClockView()))
                : Routine2.Empty();

            return Routine2.Parallel(BattlePresentation.CreatePoisonSkillDisplay(modelVisitor, SkillDisplayPresentation.CreateSkillDisplays(SkillDisplayType.SINGLE, visitor.Invoked_9A, modelVisitor)), clockBombRoutine);
        }
        public override TurnState Clone() {
            return CloneInternal(new TurnState_9A());
        }

    }

    internal class TurnState_9B : TurnState {
        public TurnState_9B() : base("9B", "毒（オーラ）") { IsConditional = true; }
        internal override bool HasToBeExec(RoutingVisitor visitor, ModelVisitor mVisitor) {
            // Adds the condition that this side's HP is still positive to the base class check.
            return base.HasToBeExec(visitor, mVisitor) && mVisitor.Self_CurrentHP > 0;
        }
        internal override void Exec(RoutingVisitor visitor, ModelVisitor mVisitor, TurnStateMachine stateMachine) {
            var placedSkill = mVisitor.PlacedSkill;
            // Skips the skill whose UqId matches the placed skill; when PlacedSkill is null, no
            // skill is skipped. ToList filters over a copy of InvokingSkills.
            var forInvokingSkills = InvokingSkills.ToList().Where((skill) => skill.CanInvoke(mVisitor, visitor) && (placedSkill == null || placedSkill.UqId != skill.UqId)).ToList();
            forInvokingSkills.ForEach((skill) => { skill.Invoke(skill, mVisitor, stateMachine); });
            // Stored after invoking, so Presentation shows exactly the skills that ran.
            visitor.Invoked_9B = forInvokingSkills;
        }
        internal override IEnumerator Presentation(RoutingVisitor visitor, ModelVisitor modelVisitor, PresentationVisitor pVisitor, TurnStateMachine stateMachine) {
            var invokedSkills = visitor.Invoked_9B;
            return BattlePresentation.PoisonAura(pVisitor, invokedSkills, modelVisitor);
        }
        public override TurnState Clone() {
            return CloneInternal(new TurnState_9B());
        }
    }

    internal class TurnState_9C : TurnState {
        public TurnState_9C() : base("9C", "猛毒のレベルアップ") { IsConditional = true; }
        internal override bool HasToBeExec(RoutingVisitor visitor, ModelVisitor mVisitor) {
            // Targets skills whose region is the inverse of the turn region, skipping prevented or
            // dead ones. This state has no Exec override and only presents the change.
            var invertRegion = mVisitor.TurnRegion.InvertRegion();
            visitor.Invoked_9C = InvokingSkills.Where(deadlyPoison => deadlyPoison.Region == invertRegion && !deadlyPoison.IsPrevented && !deadlyPoison.IsDead).ToList();
            return visitor.Invoked_9C.Count > 0 && mVisitor.Opponent_CurrentHP > 0;
        }
        internal override IEnumerator Presentation(RoutingVisitor visitor, ModelVisitor modelVisitor, PresentationVisitor pVisitor, TurnStateMachine stateMachine) {
            // Passes TurnCount + 1 as the value to display.
            return BattlePresentation.UpdateDeadlyPoison(visitor.Invoked_9C, modelVisitor.TurnCount + 1);
        }
        public override TurnState Clone() {
            return CloneInternal(new TurnState_9C());
        }
    }

    internal class TurnState_10A : TurnState {
        public TurnState_10A() : base("10A", "マス変更") { IsConditional = true; }
        internal override bool HasToBeExec(RoutingVisitor visitor, ModelVisitor mVisitor) {
            // A pass traversal never runs this state.
            if (mVisitor.IsPassTraverse) { return false; }
            // Walks Invoked_AllSkills, so the order follows that list, and only skills that are
            // also in InvokingSkills and not prevented are kept.
            visitor.Invoked_10A = visitor.Invoked_AllSkills
                .Where((skill) => InvokingSkills.Contains(skill) && !skill.IsPrevented).ToList();
            return mVisitor.Self_CurrentHP > 0 && visitor.Invoked_10A.Count > 0;
        }
        internal override void Exec(RoutingVisitor visitor, ModelVisitor mVisitor, TurnStateMachine stateMachine) {
            visitor.Invoked_10A.ForEach((skill) => {
                skill.Invoke(skill, mVisitor, stateMachine);
                // Unlike 8F, a primary skill is marked dead here whether or not it is kept.
                if (skill.IsPrimary) { skill.IsDead = true; }
            });
        }
        internal override IEnumerator Presentation(RoutingVisitor visitor, ModelVisitor modelVisitor, PresentationVisitor pVisitor, TurnStateMachine stateMachine) {
            // Lazy defers reading the cell-modify registry until the routine runs, after Exec has
            // invoked the cell-changing skills.
            return Routine2.Lazy(() => modelVisitor.CellModifyRegistroy.Presentation(modelVisitor.Board));
        }
        public override TurnState Clone() {
            return CloneInternal(new TurnState_10A());
        }
    }
    internal class TurnState_10B : TurnState {
        public TurnState_10B() : base("10B", "ターン制スキルのカウントダウン") { IsConditional = true; }
        internal override bool HasToBeExec(RoutingVisitor visitor, ModelVisitor mVisitor) {
            // Counts down only while both sides have HP above zero.
            if (mVisitor.Self_CurrentHP <= 0 || mVisitor.Opponent_CurrentHP <= 0) { return false; }

            visitor.Invoked_10B = InvokingSkills.Where(skill =>
                skill.SkillDef is LifeTimeWatcherDef || skill.SkillDef is ClockBombWatcherDef).Where(skill => {
                    var lifetimeWatcher = skill.SkillDef as LifeTimeWatcherDef;
                    var clockBombWatcher = skill.SkillDef as ClockBombWatcherDef;
                    // The first filter guarantees one of the two casts succeeds, so
                    // clockBombWatcher is non-null whenever lifetimeWatcher is null.
                    var duration = lifetimeWatcher == null ? clockBombWatcher.Duration : lifetimeWatcher.Duration;
                    // A duration of int.MaxValue excludes the skill from the countdown.
                    if (duration == int.MaxValue) { return false; }
                    return !skill.IsPrevented && skill.CanInvoke(mVisitor, visitor);
                }).ToList();
            return visitor.Invoked_10B.Count > 0;
        }
        internal override void Exec(RoutingVisitor visitor, ModelVisitor mVisitor, TurnStateMachine stateMachine) {
            visitor.Invoked_10B.ForEach((skill) => { skill.Invoke(skill, mVisitor, stateMachine); });
        }
        internal override IEnumerator Presentation(RoutingVisitor visitor, ModelVisitor modelVisitor, PresentationVisitor pVisitor, TurnStateMachine stateMachine) {
            // As an iterator, this calls CountDown only when the enumerator is first advanced,
            // then ends without yielding a frame.
            BattlePresentation.CountDown(visitor, pVisitor);
            yield break;
        }
        public override TurnState Clone() {
            return CloneInternal(new TurnState_10B());
        }
    }
}
