/*
 * Fires one skill that belongs to the side opposite the one taking the turn. HasToBeExec lets the
 * step run when any skill in InvokingSkills can invoke. Exec then takes the first skill from the
 * inverted region that matches the pattern given to GetSkill, invokes it with the full skill list
 * and marks it dead. It stores that skill on the routing visitor so Presentation animates the same
 * one.
 */
using System.Linq;
using System.Collections;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Skills;
using BraleZo.ReversiD.Battles.Presentations;

namespace BraleZo.ReversiD.Battles.Models
{
    internal class TurnState_3G : TurnState
    {
        public TurnState_3G() : base("3G", "スキル無効(罠)") { IsConditional = true; }

        internal override bool HasToBeExec(RoutingVisitor visitor, ModelVisitor mVisitor)
        {
            return InvokingSkills.Any((trap) => trap.CanInvoke(mVisitor, visitor));
        }

        internal override void Exec(RoutingVisitor visitor, ModelVisitor mVisitor, TurnStateMachine stateMachine)
        {
            var invertedRegion = Utils.BattleUtils.InvertRegion(mVisitor.TurnRegion);
            var invokedSkill = GetSkill(invertedRegion, "AV_T\\d+_?.*").FirstOrDefault();

            // Assigned even when nothing matched, so Presentation receives null for this pass.
            visitor.Invoked_3G = invokedSkill;
            if (invokedSkill != null)
            {
                invokedSkill.Invoke(invokedSkill, mVisitor, stateMachine, stateMachine.AllSkills);
                invokedSkill.IsDead = true;
            }
        }

        internal override IEnumerator Presentation(RoutingVisitor visitor, ModelVisitor modelVisitor, PresentationVisitor pVisitor, TurnStateMachine stateMachine)
        {
            return BattlePresentation.AvoidPlacedSkill(pVisitor, visitor.Invoked_3G, modelVisitor);
        }

        public override TurnState Clone()
        {
            return CloneInternal(new TurnState_3G());
        }
    }
}
