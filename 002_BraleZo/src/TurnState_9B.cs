/*
 * Runs the poison-aura step: when the base check passes and the own side still has HP, it invokes
 * each of this state's skills that can invoke, except the one placed this turn, and presents them
 * as a poison aura.
 */
using System.Collections.Generic;
using System.Linq;
using BraleZo.ReversiD.Skills;
using BraleZo.ReversiD.Presentations;
using BraleZo.ReversiD.Models;

internal partial class TurnState
{
    #region "9B:毒（オーラ）"
    internal class TurnState_9B : TurnState
    {
        public TurnState_9B()
            : base("9B", "毒（オーラ）")
        {
            IsConditional = true;
        }

        internal override bool HasToBeExec(RoutingVisitor visitor, ModelVisitor mVisitor)
        {
            return base.HasToBeExec(visitor, mVisitor) &&
                mVisitor.Self_CurrentHP > 0;
        }

        internal override void Exec(RoutingVisitor visitor, ModelVisitor mVisitor, TurnStateMachine stateMachine)
        {
            // The list is built here in Exec rather than in HasToBeExec; a skill whose UqId
            // matches the placed skill is left out, and with no placed skill every skill passing
            // CanInvoke runs.
            var placedSkill = mVisitor.PlacedSkill;
            var invokedSD = InvokingSkills.Where(
                skill => (skill.CanInvoke(mVisitor, visitor) && (placedSkill == null || placedSkill.UqId != skill.UqId))
            ).ToList();
            invokedSD.ForEach(
                skill => skill.Invoke(skill, mVisitor, stateMachine)
            );
            // Saved after invoking so Presentation shows the same skills that ran.
            visitor.Invoked_9B = invokedSD;
        }

        internal override System.Collections.IEnumerator Presentation(
            RoutingVisitor visitor,
            ModelVisitor modelVisitor,
            PresentationVisitor pVisitor,
            TurnStateMachine stateMachine)
        {
            var invokedSD = visitor.Invoked_9B;
            return BattlePresentation.PoisonAura(pVisitor, invokedSD, modelVisitor);
        }

        #region ILiveAssets

        public override TurnState Clone()
        {
            return CloneInternal(new TurnState_9B());
        }

        #endregion
    }
    #endregion
}
