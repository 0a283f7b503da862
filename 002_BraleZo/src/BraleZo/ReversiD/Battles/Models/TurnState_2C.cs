/*
 * Applies aura buffs (state "2C"). HasToBeExec picks out the invoking skills that can fire and
 * stores them in visitor.Invoked_2C. Exec then invokes them, so the check has to run first.
 */
using System.Linq;
using BraleZo.ReversiD.Battles.Presentations;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Skills;
using BraleZo.ReversiD.Utils;

namespace BraleZo.ReversiD.Battles.Models
{
    // バフ（オーラ）
    class TurnState_2C : TurnState
    {
        public TurnState_2C() : base("2C", "バフ(オーラ)")
        {
            IsConditional = true;
        }

        internal override bool HasToBeExec(RoutingVisitor visitor, ModelVisitor mVisitor)
        {
            if (mVisitor.IsPassTraverse) return false;
            // This list is computed here as a side effect, and Exec reads it later.
            visitor.Invoked_2C = this.InvokingSkills.Where(skill => skill.CanInvoke(mVisitor, visitor)).ToList();
            return visitor.Invoked_2C.Count > 0;
        }

        internal override void Exec(RoutingVisitor visitor, ModelVisitor mVisitor, TurnStateMachine stateMachine)
        {
            visitor.Invoked_2C.ForEach(skill => skill.Invoke(skill, mVisitor, stateMachine));
            // Back-stage buff info is refreshed after all the skills have been invoked, so it
            // shows their combined effect.
            mVisitor.UpdateBackStageBuffInfo();
        }

        public override TurnState Clone()
        {
            return CloneInternal(new TurnState_2C());
        }
    }
}
