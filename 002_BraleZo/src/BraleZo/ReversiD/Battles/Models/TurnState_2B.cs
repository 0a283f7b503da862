/*
 * Plays the aura effect (state "2B"). It is conditional and runs only when state 2A left at least
 * one live aura in visitor.EntriedAura. Its Presentation shows those auras for the side or sides
 * that are relevant this turn.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using BraleZo.ReversiD.Battles.Presentations;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Skills;
using BraleZo.ReversiD.Utils;

namespace BraleZo.ReversiD.Battles.Models
{
    class TurnState_2B : TurnState
    {
        public TurnState_2B() : base("2B", "オーラ発動")
        {
            IsConditional = true;
        }

        internal override bool HasToBeExec(RoutingVisitor visitor, ModelVisitor mVisitor)
        {
            // EntriedAura must already be set by 2A, because a null list would throw here.
            return !mVisitor.IsPassTraverse && visitor.EntriedAura.Count > 0;
        }

        internal override IEnumerator Presentation(RoutingVisitor visitor, ModelVisitor modelVisitor, PresentationVisitor pVisitor, TurnStateMachine stateMachine)
        {
            // On turn 1 the player's auras play first, then the opponent's, one after the other.
            if (modelVisitor.TurnCount == 1)
            {
                return Routine2.Serial(
                    BattlePresentation.AuraEffect(visitor.EntriedAura.Where(aura => aura.Region == modelVisitor.PlayersRegion), PlayerType.PLAYER,
                        modelVisitor.PlayersRegion),
                    BattlePresentation.AuraEffect(visitor.EntriedAura.Where(aura => aura.Region == BattleUtils.InvertRegion(modelVisitor.PlayersRegion)),
                        PlayerType.OPPONENT, modelVisitor.PlayersRegion)
                );
            }

            // On later turns only the auras of the side whose turn it is are shown, labelled by
            // whether that side is the player.
            return BattlePresentation.AuraEffect(visitor.EntriedAura.Where(aura => aura.Region == modelVisitor.TurnRegion),
                modelVisitor.IsPlayersTurn ? PlayerType.PLAYER : PlayerType.OPPONENT, modelVisitor.PlayersRegion);
        }

        public override TurnState Clone()
        {
            return CloneInternal(new TurnState_2B());
        }
    }
}
