/*
 * Looks up skills of the side opposite the current turn with GetSkill and the given pattern. Those
 * that pass CanInvoke go into Invoked_2H, and the state is skipped when none do.
 */
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Skills;
using BraleZo.ReversiD.Utils;
using UnityEngine;
using UniLinq;

internal class TurnState_2H : TurnState
{
    public TurnState_2H() : base("2H", "封印(オーラ)実行")
    {
        IsConditional = true;
    }

    internal override bool HasToBeExec(RoutingVisitor visitor, ModelVisitor mVisitor)
    {
        visitor.Invoked_2H = GetSkill(BattleUtils.InvertRegion(mVisitor.TurnRegion), "AV_S\\d+_?.*")
                                            .Where(s => s.CanInvoke(mVisitor, visitor))
                                            .ToList();

        return visitor.Invoked_2H.Count > 0;
    }

    internal override void Exec(RoutingVisitor visitor, ModelVisitor mVisitor, TurnStateMachine stateMachine)
    {
        visitor.Invoked_2H.ForEach(s =>
        {
            // This Invoke overload also receives the state machine's full AllSkills list.
            s.Invoke(s, mVisitor, stateMachine, stateMachine.AllSkills);
        });
    }

    public override TurnState Clone()
    {
        return CloneInternal(new TurnState_2H());
    }
}
