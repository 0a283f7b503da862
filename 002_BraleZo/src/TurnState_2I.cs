/*
 * Only decides whether the state runs, since no Exec is defined here. HasToBeExec fills
 * Invoked_2I_self and Invoked_2I_opponent with the PR_A skills of the turn side and the other
 * side.
 */
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Skills;
using BraleZo.ReversiD.Utils;
using UnityEngine;
using UniLinq;

internal class TurnState_2I : TurnState
{
    public TurnState_2I() : base("2I", "防御(オーラ)発動")
    {
        IsConditional = true;
    }

    internal override bool HasToBeExec(RoutingVisitor visitor, ModelVisitor mVisitor)
    {
        visitor.Invoked_2I_self = GetSkill(mVisitor.TurnRegion, SkillVerificationType.PR_A).ToList();
        visitor.Invoked_2I_opponent = GetSkill(BattleUtils.InvertRegion(mVisitor.TurnRegion), SkillVerificationType.PR_A).ToList();

        // On turn 1 a non-empty list on either side is enough. On later turns both lists are still
        // filled, but the decision rests on whether any InvokingSkills entry passes CanStart.
        if (mVisitor.TurnCount == 1)
        {
            return visitor.Invoked_2I_self.Count > 0 || visitor.Invoked_2I_opponent.Count > 0;
        }
        // それ以降は起動前ものみ使用可らしい
        return InvokingSkills.Any(skill => skill.CanStart(mVisitor, visitor));
    }

    public override TurnState Clone()
    {
        return CloneInternal(new TurnState_2I());
    }
}
