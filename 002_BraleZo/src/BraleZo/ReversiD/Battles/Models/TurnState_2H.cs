/*
 * Collects this state's skills that are already started, still alive and able to invoke into
 * Invoked_2H, and then invokes each of them in Exec. The state goes ahead only when that list is
 * non-empty, and it never runs during a pass traversal.
 */
using System.Linq;

using BraleZo.ReversiD.Battles.Presentations;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Skills;
using BraleZo.ReversiD.Utils;

namespace BraleZo.ReversiD.Battles.Models
{
    /// <summary>混乱呪いスキル発動</summary>
    class TurnState_2H : TurnState
    {
        public TurnState_2H() : base("2H", "混乱スキル")
        {
            // Marks the state as conditional; HasToBeExec below supplies the condition.
            IsConditional = true;
        }

        internal override bool HasToBeExec(RoutingVisitor visitor, ModelVisitor mVisitor)
        {
            // A pass traversal returns before the filter, so Invoked_2H keeps whatever an earlier
            // evaluation left there.
            if (mVisitor.IsPassTraverse)
            {
                return false;
            }

            // すでに混乱した相手スキルを優先的に割り込み
            visitor.Invoked_2H = InvokingSkills.Where(skill => skill.IsStarted && !skill.IsDead && skill.CanInvoke(mVisitor, visitor)).ToList();
	        return visitor.Invoked_2H.Count > 0;
        }

        internal override void Exec(RoutingVisitor visitor, ModelVisitor mVisitor, TurnStateMachine stateMachine)
        {
            // Exec relies on Invoked_2H having been filled by HasToBeExec; each skill is passed
            // itself as the invoking skill.
            visitor.Invoked_2H.ForEach(s => s.Invoke(s, mVisitor, stateMachine));
        }

        public override TurnState Clone()
        {
            return CloneInternal(new TurnState_2H());
        }
    }
}
