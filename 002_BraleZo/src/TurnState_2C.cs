/*
 * Invokes the InvokingSkills entries whose CanInvoke holds, then refreshes back-stage buff info.
 * HasToBeExec builds that list into Invoked_2C and Exec replays it, so Exec depends on HasToBeExec
 * having run earlier in the same pass.
 */
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Skills;
using BraleZo.ReversiD.Utils;
using UnityEngine;
using UniLinq;

internal class TurnState_2C : TurnState
{
    public TurnState_2C() : base("2C", "バフ(オーラ)")
    {
        IsConditional = true;
    }

    internal override bool HasToBeExec(RoutingVisitor visitor, ModelVisitor mVisitor)
    {
        visitor.Invoked_2C = InvokingSkills
                                .Where(skill => skill.CanInvoke(mVisitor, visitor))
                                .ToList();

        return visitor.Invoked_2C.Count > 0;
    }

    internal override void Exec(RoutingVisitor visitor, ModelVisitor mVisitor, TurnStateMachine stateMachine)
    {
        visitor.Invoked_2C.ForEach(skill =>
        {
            skill.Invoke(skill, mVisitor, stateMachine);
        });

        mVisitor.UpdateBackStageBuffInfo();
    }

    public override TurnState Clone()
    {
        return CloneInternal(new TurnState_2C());
    }
}
