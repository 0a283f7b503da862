/*
 * Applies debuff auras owned by the side opposite the current turn. HasToBeExec keeps
 * InvokingSkills entries that are DEBUFF, aura, belong to the inverted turn region and pass
 * CanInvoke, and stores them in Invoked_2E. Exec invokes them and refreshes back-stage buff info.
 */
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Utils;
using UnityEngine;
using UniLinq;

internal class TurnState_2E : TurnState
{
    public TurnState_2E() : base("2E", "デバフ(オーラ)")
    {
        IsConditional = true;
    }

    internal override bool HasToBeExec(RoutingVisitor visitor, ModelVisitor mVisitor)
    {
        visitor.Invoked_2E = InvokingSkills.Where(skill =>
        {
            // CanInvoke comes last in the && chain, so it is called only for skills that pass the
            // type, aura and region checks.
            return
                skill.Type == SkillType.DEBUFF &&
                skill.IsAura == true &&
                skill.Region == BattleUtils.InvertRegion(mVisitor.TurnRegion) &&
                skill.CanInvoke(mVisitor, visitor)
                ;
        })
                                            .ToList();

        return visitor.Invoked_2E.Count > 0;
    }

    internal override void Exec(RoutingVisitor visitor, ModelVisitor mVisitor, TurnStateMachine stateMachine)
    {
        visitor.Invoked_2E.ForEach(skill =>
        {
            skill.Invoke(skill, mVisitor, stateMachine);
        });

        mVisitor.UpdateBackStageBuffInfo();
    }

    public override TurnState Clone()
    {
        return CloneInternal(new TurnState_2E());
    }
}
