/*
 * Clears the forced card selection on the self back stage and recalculates enhanced ATK there.
 * Presentation then plays the start of placing the played card, mVisitor.Card, on the board.
 */
using System.Collections;
using System.Collections.Generic;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Presentations;
using UnityEngine;

internal class TurnState_3A : TurnState
{
    public TurnState_3A() : base("3A", "盤面に仮置きマーク")
    {
    }

    internal override void Exec(RoutingVisitor visitor, ModelVisitor mVisitor, TurnStateMachine stateMachine)
    {
        mVisitor.Deck_self.BackStage.ForceSelectCard(null);
        mVisitor.UpdateEnhancedATKInBackStage();
    }

    internal override IEnumerator Presentation(RoutingVisitor visitor, ModelVisitor modelVisitor, PresentationVisitor pVisitor, TurnStateMachine stateMachine)
    {
        return BattlePresentation.PutPiece_Begin(modelVisitor, pVisitor, modelVisitor.Card);
    }

    public override TurnState Clone()
    {
        return CloneInternal(new TurnState_3A());
    }
}
