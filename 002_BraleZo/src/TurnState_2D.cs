/*
 * HasToBeExec stores the InvokingSkills entries that pass CanInvoke in Invoked_2D and skips the
 * state when there are none. Exec invokes that stored list and then refreshes back-stage buff
 * info, so it relies on the list built by HasToBeExec.
 */
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Skills;
using UnityEngine;
using UniLinq;

internal class TurnState_2D : TurnState
{
    public TurnState_2D() : base("2D", "常時バフ(スキル)")
    {
        IsConditional = true;
    }

    internal override bool HasToBeExec(RoutingVisitor visitor, ModelVisitor mVisitor)
    {
        visitor.Invoked_2D = InvokingSkills.Where(s => s.CanInvoke(mVisitor, visitor)).ToList();

        return visitor.Invoked_2D.Count > 0;
    }

    internal override void Exec(RoutingVisitor visitor, ModelVisitor mVisitor, TurnStateMachine stateMachine)
    {
        visitor.Invoked_2D.ForEach(skill =>
        {
            skill.Invoke(skill, mVisitor, stateMachine);
        });

        mVisitor.UpdateBackStageBuffInfo();
    }

    public override TurnState Clone()
    {
        return CloneInternal(new TurnState_2D());
    }

}
