/*
 * Applies constant and timed skill buffs and penetration (state "2D"). HasToBeExec collects the
 * invoking skills that are alive and can fire into visitor.Invoked_2D. Exec invokes them, and
 * during a clock-bomb traverse it also converts the penetrate skills among them to lifetime
 * skills. Presentation plays one clock-bomb buff effect per collected skill in parallel.
 */
using System.Collections;
using System.Linq;
using BraleZo.ReversiD.Battles.Presentations;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Skills;

namespace BraleZo.ReversiD.Battles.Models
{
    // 常時バフ(スキル)、常時貫通(スキル) 時限式バフ(スキル)、時限式貫通(スキル)
    class TurnState_2D : TurnState
    {
        public TurnState_2D() : base("2D", "常時バフ(スキル)、常時貫通(スキル) 時限式バフ(スキル)、時限式貫通(スキル)")
        {
            IsConditional = true;
        }

        internal override bool HasToBeExec(RoutingVisitor visitor, ModelVisitor mVisitor)
        {
            // Unlike the other 2x states, a pass traverse still runs this state when it is also a
            // clock-bomb traverse.
            if (mVisitor.IsPassTraverse && (!mVisitor.IsClockBombTraverse)) return false;
            visitor.Invoked_2D =
                InvokingSkills
                    .Where(s => !s.IsDead && s.CanInvoke(mVisitor, visitor))
                    .ToList();
            return visitor.Invoked_2D.Count > 0;
        }

        internal override void Exec(RoutingVisitor visitor, ModelVisitor mVisitor, TurnStateMachine stateMachine)
        {
            visitor.Invoked_2D.ForEach(skill => skill.Invoke(skill, mVisitor, stateMachine));
            mVisitor.UpdateBackStageBuffInfo();
            if (mVisitor.IsClockBombTraverse)
            {
                // Only PENETRATE skills are converted, and the conversion acts on the parent state
                // machine from the visitor rather than on the one passed in.
                SkillUtils.ConvertClockbombToLifetime(visitor.Invoked_2D.Where(skill => skill.Type == SkillType.PENETRATE), visitor.StateMachine_Parent, mVisitor, true);
            }
        }

        internal override IEnumerator Presentation(RoutingVisitor visitor, ModelVisitor modelVisitor, PresentationVisitor pVisitor, TurnStateMachine stateMachine)
        {
            // This reads the list HasToBeExec stored, so it relies on that check having run in the
            // same traverse.
            return Routine2.Parallel(visitor.Invoked_2D.Select(skill =>
                BattlePresentation.ClockBombBuffEffect(skill, modelVisitor)));
        }

        public override TurnState Clone()
        {
            return CloneInternal(new TurnState_2D());
        }
    }
}
