/*
 * Resets the undead region, then collects into Invoked_6A every invoking skill whose CanInvoke is
 * true, and runs only if any are found. Exec invokes each one, registers it with state 3F and then
 * updates drain healing to poison once. It shows nothing.
 */
using System.Collections;
using BraleZo.ReversiD.Battles.Presentations;
using BraleZo.ReversiD.Utils;
using System.Linq;

namespace BraleZo.ReversiD.Battles.Models
{
    class TurnState_6A : TurnState
    {
        public TurnState_6A() : base("6A", "アンデッド（スキル）")
        {
            IsConditional = true;
        }

        internal override bool HasToBeExec (RoutingVisitor visitor, ModelVisitor mVisitor)
        {
            // The reset comes before the CanInvoke checks below, so they run against the reset
            // state.
            mVisitor.ResetUndeadRegion();
            visitor.Invoked_6A = InvokingSkills
                .Where(skill => skill.CanInvoke(mVisitor, visitor))
                .ToList();
            return visitor.Invoked_6A.Count > 0;
        }

        internal override void Exec (RoutingVisitor visitor, ModelVisitor mVisitor, TurnStateMachine stateMachine)
        {
            visitor.Invoked_6A.ForEach(skill => {
                skill.Invoke(skill, mVisitor, stateMachine);
                // The Contains check stops a skill from being added to 3F's list twice.
                if (!stateMachine.GetState("3F").InvokingSkills.Contains(skill)) {
                    stateMachine.GetState("3F").InvokingSkills.Add(skill);
                }
            });
            // This runs once after every skill has been invoked, not once per skill.
            mVisitor.UpdateDrainHealToPoison();
        }

        internal override IEnumerator Presentation(RoutingVisitor visitor /* ANY */, ModelVisitor modelVisitor, PresentationVisitor pVisitor,TurnStateMachine stateMachine)
        {
            return Routine2.Empty();
        }

        public override TurnState Clone() {
            return CloneInternal(new TurnState_6A());
        }
    }
}
