/*
 * Unless the traversal is a pass, marks every killing skill dead and clears the failed piece
 * protection and piece counter lists built in TurnState_7D. Presentation plays the opponent's
 * attack damage alongside removing the failed piece counters' status icons, except on passes or
 * with a clock-bomb presentation visitor.
 */
using System.Collections;
using BraleZo.ReversiD.Battles.Presentations;
using BraleZo.ReversiD.Utils;

namespace BraleZo.ReversiD.Battles.Models
{
    class TurnState_7E : TurnState
    {
        public TurnState_7E () : base ("7E", "相手HPバー更新（ダメージ）")
        {
        }

        internal override void Exec (RoutingVisitor visitor, ModelVisitor mVisitor, TurnStateMachine stateMachine)
        {
            // A pass leaves the killing skills alive and the failure lists in place.
            if(mVisitor.IsPassTraverse) {
                return;
            }
            KillingSkills.ForEach (skill => skill.IsDead = true);
            visitor.RemoveFailedPieceProtections();
            visitor.RemoveFailedPieceCounters();
        }

        internal override IEnumerator Presentation (RoutingVisitor visitor, ModelVisitor modelVisitor, PresentationVisitor pVisitor, TurnStateMachine stateMachine)
        {
            // Passes and clock-bomb presentation visitors get an empty routine; otherwise the
            // parallel routine is built inside a lambda given to Routine2.Lazy.
            return modelVisitor.IsPassTraverse || pVisitor is ClockBombPresentationVisitor ?
                Routine2.Empty() :
                Routine2.Lazy(()=> Routine2.Parallel(BattlePresentation.OpponentDMGByATK (pVisitor, visitor, modelVisitor),
                                            StatusIconPresentation.RemoveStatusIcons (visitor.FailedPieceCounters)));
        }

        public override TurnState Clone() {
            return CloneInternal(new TurnState_7E());
        }
    }
}
