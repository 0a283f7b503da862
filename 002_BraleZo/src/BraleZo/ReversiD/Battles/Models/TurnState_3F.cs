/*
 * Invokes the skills in this state that pass CanInvoke: HasToBeExec stores them in Invoked_3F and
 * Exec invokes each one. The state plays no presentation of its own.
 */
using System.Linq;
using System.Collections;

using BraleZo.ReversiD.Battles.Presentations;
using BraleZo.ReversiD.Utils;

namespace BraleZo.ReversiD.Battles.Models
{
    /// <summary>何かしらの理由でアンデッド付与状態になったスキル発動。</summary>
    class TurnState_3F : TurnState
    {
        public TurnState_3F() : base("3F", "アンデッド（スキル）")
        {
            IsConditional = true;
        }

        internal override bool HasToBeExec(RoutingVisitor visitor, ModelVisitor mVisitor)
        {
            // No IsDead or IsStarted filter is applied here; CanInvoke alone decides which skills
            // fire.
            visitor.Invoked_3F = InvokingSkills.Where(skill => skill.CanInvoke(mVisitor, visitor)).ToList();
            return visitor.Invoked_3F.Count > 0;
        }

        internal override void Exec(RoutingVisitor visitor, ModelVisitor mVisitor, TurnStateMachine stateMachine)
        {
            // Depends on Invoked_3F having been filled by HasToBeExec; each skill is passed itself
            // as the invoking skill.
            visitor.Invoked_3F.ForEach(skill => skill.Invoke(skill, mVisitor, stateMachine));
        }

        internal override IEnumerator Presentation(RoutingVisitor visitor, ModelVisitor modelVisitor, PresentationVisitor pVisitor, TurnStateMachine stateMachine)
        {
            return Routine2.Empty();
        }

        public override TurnState Clone()
        {
            return CloneInternal(new TurnState_3F());
        }
    }
}
