/*
 * Invokes started, not-dead skills that pass CanInvoke, collected in Invoked_2G by HasToBeExec.
 * Skills are collected only when the self back stage has more than one entry, so zero or one entry
 * skips the state. Exec marks each skill dead right after invoking it, so it fires only once. If
 * the back stage ends up locked, Exec pins ForceEntrieUqID to its first card.
 */
using System.Collections.Generic;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Skills;
using UnityEngine;
using UniLinq;

internal class TurnState_2G : TurnState
{
    public TurnState_2G() : base("2G", "手駒ロック(スキル)実行")
    {
        IsConditional = true;
    }

    internal override bool HasToBeExec(RoutingVisitor visitor, ModelVisitor mVisitor)
    {
        // A missing deck, back stage or entry list is treated as an empty list, which gives an
        // empty Invoked_2G and skips the state.
        var entries = mVisitor.Deck_self != null && mVisitor.Deck_self.BackStage != null && mVisitor.Deck_self.BackStage.AllEntries != null
                                    ? mVisitor.Deck_self.BackStage.AllEntries
                                    : new List<ICard>();
        visitor.Invoked_2G = entries.Count > 1
                                    ? InvokingSkills
                                        .Where(skill => skill.IsStarted && !skill.IsDead)
                                        .Where(skill => skill.CanInvoke(mVisitor, visitor))
                                        .ToList()
                                    : new List<ISkill>();
        return visitor.Invoked_2G.Count > 0;
    }

    internal override void Exec(RoutingVisitor visitor, ModelVisitor mVisitor, TurnStateMachine stateMachine)
    {
        visitor.Invoked_2G.ForEach(skill =>
        {
            skill.Invoke(skill, mVisitor, stateMachine);
            skill.IsDead = true;
        });
        // This runs after the invocations, so a lock set by them is seen here. ForceEntrieUqID
        // takes the UqId of Entries[0], not of AllEntries.
        if (mVisitor.Deck_self.BackStage.IsLocked == true)
        {
            mVisitor.ForceEntrieUqID = mVisitor.Deck_self.BackStage.Entries[0].UqId;
        }
    }

    public override TurnState Clone()
    {
        return CloneInternal(new TurnState_2G());
    }
}
