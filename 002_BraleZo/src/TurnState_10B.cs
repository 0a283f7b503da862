/*
 * Counts down turn-limited skills: it selects this state's lifetime-watcher and clock-bomb skills
 * that have a finite Duration, aren't prevented and can invoke, then invokes them and shows the
 * countdown.
 */
using System.Collections.Generic;
using System.Linq;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Presentations;
using BraleZo.ReversiD.Skills;

internal partial class TurnState
{
    #region "10B:ターン制スキルカウントダウン"
    internal class TurnState_10B : TurnState
    {
        public TurnState_10B()
            : base("10B", "ターン制スキルのカウントダウン")
        {
            IsConditional = true;
        }

        internal override bool HasToBeExec(RoutingVisitor visitor, ModelVisitor mVisitor)
        {
            // When either side is at zero HP or below, it returns before filtering, so Invoked_10B
            // keeps whatever value it had before.
            if (mVisitor.Self_CurrentHP <= 0 || mVisitor.Opponent_CurrentHP <= 0)
            {
                return false;
            }
            visitor.Invoked_10B = InvokingSkills.Where(
                skill =>
                {
                    var def = skill.SkillDef;
                    if (!(def is LifeTimeWatcherDef) && !(def is ClockBombDef))
                    {
                        return false;
                    }
                    // Only these two definition types carry the Duration read here; a Duration of
                    // int.MaxValue drops the skill, so a watcher with Duration 3 passes this check
                    // but one with int.MaxValue does not.
                    var duration = def is LifeTimeWatcherDef ? (def as LifeTimeWatcherDef).Duration : (def as ClockBombDef).Duration;
                    if (duration == int.MaxValue)
                    {
                        return false;
                    }
                    return (skill.IsPrevented == false
                        && skill.CanInvoke(mVisitor, visitor));
                }).ToList();
            return (visitor.Invoked_10B.Count > 0);
        }

        internal override void Exec(RoutingVisitor visitor, ModelVisitor mVisitor, TurnStateMachine stateMachine)
        {
            // Relies on HasToBeExec having just filled Invoked_10B.
            var invokedSD = visitor.Invoked_10B;
            invokedSD.ForEach(
                skill => skill.Invoke(skill, mVisitor, stateMachine)
            );
        }

        internal override System.Collections.IEnumerator Presentation(
            RoutingVisitor visitor,
            ModelVisitor modelVisitor,
            PresentationVisitor pVisitor,
            TurnStateMachine stateMachine)
        {
            // Because this is an iterator method, CountDown runs on the first MoveNext of the
            // returned enumerator, not when Presentation is called, and the enumerator then ends
            // at once.
            BattlePresentation.CountDown(visitor, pVisitor);
            yield break;
        }

        #region ILiveAssets

        public override TurnState Clone()
        {
            return CloneInternal(new TurnState_10B());
        }

        #endregion
    }
    #endregion
}
