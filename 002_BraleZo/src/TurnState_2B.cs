/*
 * Shows the aura effects collected in EntriedAura and is skipped when that list is empty. On turn
 * 1 both sides' auras are shown one after the other, player first. On later turns only the auras
 * of the side whose turn it is are shown, labeled player or opponent by IsPlayersTurn.
 */
using System.Collections;
using System.Collections.Generic;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Presentations;
using BraleZo.ReversiD.Utils;
using UnityEngine;
using UniLinq;

internal class TurnState_2B : TurnState
{
    public TurnState_2B() : base("2B", "オーラ発動")
    {
        IsConditional = true;
    }

    /// <summary>
    /// EntriedAura must already have been assigned by the draw step's Exec; reading Count on a null
    /// list would throw.
    /// </summary>
    internal override bool HasToBeExec(RoutingVisitor visitor, ModelVisitor mVisitor)
    {
        return visitor.EntriedAura.Count > 0;
    }

    internal override IEnumerator Presentation(RoutingVisitor visitor, ModelVisitor modelVisitor, PresentationVisitor pVisitor, TurnStateMachine stateMachine)
    {
        // 始めのTurn1なので双方オーラをみせる
        // それ以外は常時一方良い
        if (modelVisitor.TurnCount == 1)
        {
            return Routine2.Serial(
                    BattlePresentation.AuraEffect(
                                visitor.EntriedAura.Where(aura => aura.Region == modelVisitor.PlayersRegion),
                                PlayerType.PLAYER,
                                modelVisitor.PlayersRegion),
                    BattlePresentation.AuraEffect(
                                visitor.EntriedAura.Where(aura => aura.Region == BattleUtils.InvertRegion(modelVisitor.PlayersRegion)),
                                PlayerType.OPPONENT,
                                modelVisitor.PlayersRegion)
                                );
        }

        // PlayersRegion is passed as the viewpoint while the filter uses TurnRegion, so on the
        // opponent's turn the opponent's auras are shown.
        return BattlePresentation.AuraEffect(
                    visitor.EntriedAura.Where(aura => aura.Region == modelVisitor.TurnRegion),
                    modelVisitor.IsPlayersTurn ? PlayerType.PLAYER : PlayerType.OPPONENT,
                    modelVisitor.PlayersRegion
                    );
    }

    public override TurnState Clone()
    {
        return CloneInternal(new TurnState_2B());
    }
}
