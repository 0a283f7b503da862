/*
 * Conditional step that, while own HP is above zero, marks self-inflicted damage and invokes the
 * turn side's MZ_SC1 skills in the damage value context.
 */
using UniLinq;

internal class TurnState_7F : TurnState
{
    public TurnState_7F()
        : base("7F", "自虐（スキル）")
    {
        IsConditional = true;
    }

    internal override bool HasToBeExec(RoutingVisitor visitor, BraleZo.ReversiD.Models.ModelVisitor mVisitor)
    {
        return (base.HasToBeExec(visitor, mVisitor)
                && mVisitor.Self_CurrentHP > 0);
    }

    internal override void Exec(RoutingVisitor visitor, BraleZo.ReversiD.Models.ModelVisitor mVisitor, TurnStateMachine stateMachine)
    {
        // Set before the skills run, and even when no skill matches, so the 8B step's condition
        // becomes true.
        visitor.HasMazochisticDMG = true;
        var skills = GetSkill(mVisitor.TurnRegion, "MZ_SC1")
                      .ToList();
        skills.ForEach(skill => skill.Invoke(skill, mVisitor, BraleZo.ReversiD.Skills.SkillValueContext.DMG, stateMachine));
    }
}
