/*
 * Begins placing a piece: Exec clears the selected card in the own deck's back stage and refreshes
 * the enhanced ATK there. Presentation then starts the placement routine for the current card.
 */
using System.Collections;
using BraleZo.ReversiD.Battles.Presentations;

namespace BraleZo.ReversiD.Battles.Models
{
    /// <summary>駒を盤面に置いたときの情報を集計する。</summary>
    class TurnState_3A : TurnState
    {
        public TurnState_3A() : base("3A", "盤面に仮置きマーク")
        {
            // 常時発動
        }

        internal override void Exec(RoutingVisitor visitor, ModelVisitor mVisitor, TurnStateMachine stateMachine)
        {
            // ターン中、操作中のカードを盤面に置いている情報
            mVisitor.Deck_self.BackStage.ForceSelectCard(null);

            // Recalculated after the selection is cleared, so the ATK reflects the back stage with
            // no card selected.
            mVisitor.UpdateEnhancedATKInBackStage();
        }

        internal override IEnumerator Presentation(RoutingVisitor visitor, ModelVisitor modelVisitor, PresentationVisitor pVisitor, TurnStateMachine stateMachine)
        {
            // The routine receives the model visitor's current card as the piece being placed.
            return BattlePresentation.PutPiece_Begin(modelVisitor, pVisitor, modelVisitor.Card);
        }

        public override TurnState Clone()
        {
            return CloneInternal(new TurnState_3A());
        }
    }
}
