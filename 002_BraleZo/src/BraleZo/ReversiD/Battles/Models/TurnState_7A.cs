/*
 * During a clock-bomb traversal with at least one invoking skill, converts those skills to
 * lifetime skills through SkillUtils and keeps the result in Invoked_7A. Presentation then plays
 * one clock-bomb protection routine per converted skill, all in parallel.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using BraleZo.ReversiD.Battles.Presentations;
using BraleZo.ReversiD.Skills;
using BraleZo.ReversiD.Utils;

namespace BraleZo.ReversiD.Battles.Models
{
    class TurnState_7A : TurnState
    {
        public TurnState_7A() : base("7A", "時限式防御")
        {
            IsConditional = true;
        }

        internal override bool HasToBeExec (RoutingVisitor visitor, ModelVisitor mVisitor)
        {
            // Until Exec replaces it, Invoked_7A is the same list object as InvokingSkills, not a
            // copy; it is assigned even when this method returns false.
            visitor.Invoked_7A = InvokingSkills;
            return mVisitor.IsClockBombTraverse && visitor.Invoked_7A.Count > 0;
        }

        internal override void Exec (RoutingVisitor visitor, ModelVisitor mVisitor, TurnStateMachine stateMachine)
        {
            // The parent state machine from the visitor is passed, not the one given to Exec.
            IEnumerable<ISkill> lifeTimes = SkillUtils.ConvertClockbombToLifetime(visitor.Invoked_7A, visitor.StateMachine_Parent, mVisitor, false);
            // ToList fixes the result so Presentation enumerates a stored list instead of
            // re-running the conversion if it is lazy.
            visitor.Invoked_7A = lifeTimes.ToList();
        }

        internal override IEnumerator Presentation (RoutingVisitor visitor, ModelVisitor modelVisitor, PresentationVisitor pVisitor,TurnStateMachine stateMachine)
        {
            return Routine2.Parallel (visitor.Invoked_7A.Select(skill =>
            {
                return BattlePresentation.ClockbombProtection(modelVisitor, skill);
            }));
        }

        public override TurnState Clone() {
            return CloneInternal(new TurnState_7A());
        }
    }
}
