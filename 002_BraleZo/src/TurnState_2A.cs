/*
 * Runs the draw step of a turn and works out which aura skills are live afterward. Exec registers
 * the skills of newly entered cards. On turn 1 that is every back-stage card of both decks; on
 * turns after 2 it is a single replacement drawn when a card was played; on turn 2 it is nothing.
 * It records those cards in NewEntry_self and NewEntry_opponent and fills EntriedAura for later
 * states. Presentation animates the entries Exec recorded, so Exec has to run first.
 */
using System.Collections.Generic;
using System.Collections;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Presentations;
using BraleZo.ReversiD.Skills;
using BraleZo.ReversiD.Utils;
using UnityEngine;
using UniLinq;

internal class TurnState_2A : TurnState
{

    public TurnState_2A() : base("2A", "ドロー演出")
    {
    }

    internal override void Exec(RoutingVisitor visitor, ModelVisitor mVisitor, TurnStateMachine stateMachine)
    {
        var turnCount = mVisitor.TurnCount;
        var deckSelf = mVisitor.Deck_self;
        // Both branches require ByAI to be false, so on AI-driven turns no cards are registered or
        // recorded here and only the shared creation step below runs.
        if (turnCount == 1 && visitor.ByAI == false)
        {
            var deckOpponent = mVisitor.Deck_opponent;
            // Only the self deck's primary registration is guarded. On failure the exception and
            // each back-stage card are logged, cards before the failing one stay registered, and
            // the secondary and opponent registrations below still run.
            try
            {
                deckSelf.BackStage.AllEntries.ForEach(card => stateMachine.RegisterSkill(card.Skill_Primary));
            }
            catch(System.Exception e)
            {
                Debug.LogError(e);
                deckSelf.BackStage.AllEntries.ForEach(Debug.LogError);
            }
            deckSelf.BackStage.AllEntries.ForEach(card => stateMachine.RegisterSkill(card.Skill_Secondary));
            deckOpponent.BackStage.AllEntries.ForEach(card => stateMachine.RegisterSkill(card.Skill_Primary));
            deckOpponent.BackStage.AllEntries.ForEach(card => stateMachine.RegisterSkill(card.Skill_Secondary));
            visitor.NewEntry_self = deckSelf.BackStage.AllEntries;
            visitor.NewEntry_opponent = deckOpponent.BackStage.AllEntries;
        }
        else
        if (turnCount > 2 && visitor.ByAI == false)
        {
            var card = mVisitor.Card;
            // A replacement is drawn only when a card was played this turn. If RemoveThenDrawOne
            // returns null, NewEntry_self keeps its previous value.
            if (card != null)
            {
                var newCard = deckSelf.RemoveThenDrawOne();
                if (newCard != null)
                {
                    stateMachine.RegisterSkill(newCard.Skill_Primary);
                    stateMachine.RegisterSkill(newCard.Skill_Secondary);
                    visitor.NewEntry_self = new List<ICard>{ newCard };
                }
            }
        }

        CreateSkillThenRegisterInvokeAndRemove(mVisitor, stateMachine, Region.BOTH);
        // The filter runs inside ToList and has a side effect. For auras of the side whose turn it
        // is, IsDead is set to the opposite of CanStart, so an aura that cannot start is marked
        // dead. Auras of the other side keep their IsDead and are listed only if CanStart holds.
        visitor.EntriedAura = stateMachine.AllSkills.Where(skill => skill.IsPrevented == false)
                                                    .Where(skill => skill.IsAura == true)
                                                    .Where(skill =>
                                                        {
                                                            var result = skill.CanStart(mVisitor, visitor);
                                                            if (skill.Region == mVisitor.TurnRegion)
                                                            {
                                                                skill.IsDead = result == false;
                                                            }
                                                            return result;
                                                        })
                                                    .ToList();
    }

    internal override IEnumerator Presentation(RoutingVisitor visitor, ModelVisitor modelVisitor, PresentationVisitor pVisitor, TurnStateMachine stateMachine)
    {
        var turnRegion = modelVisitor.TurnRegion;
        var playerRegion = modelVisitor.PlayersRegion;

        // Turn 1 animates both back stages in parallel, turns after 2 animate only the turn side,
        // and turn 2 plays an empty routine.
        return Routine2.Serial(
                    modelVisitor.TurnCount == 1 ?
                            Routine2.Parallel(
                                        BattlePresentation.UpdateBackStage(visitor, modelVisitor, turnRegion, playerRegion, visitor.NewEntry_self),
                                        BattlePresentation.UpdateBackStage(visitor, modelVisitor, BattleUtils.InvertRegion(turnRegion), playerRegion, visitor.NewEntry_opponent)
                                        ) :
                    modelVisitor.TurnCount > 2 ?
                            BattlePresentation.UpdateBackStage(visitor, modelVisitor, turnRegion, playerRegion, visitor.NewEntry_self) :
                                Routine2.Empty()
                );
    }

    public override TurnState Clone()
    {
        return CloneInternal(new TurnState_2A());
    }
}
