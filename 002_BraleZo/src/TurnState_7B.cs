/*
 * Runs aura defence skills belonging to the side opposite the current turn and records them for
 * presentation.
 */
using UniLinq;

internal class TurnState_7B : TurnState
{
    public TurnState_7B()
        : base("7B", "防御（オーラ）実行")
    {
        IsConditional = true;
    }

    internal override bool HasToBeExec(RoutingVisitor visitor, BraleZo.ReversiD.Models.ModelVisitor mVisitor)
    {
        // Adds to the base condition that the opponent's current HP is above zero.
        return (base.HasToBeExec(visitor, mVisitor)
                && mVisitor.Opponent_CurrentHP > 0);
    }

    internal override void Exec(RoutingVisitor visitor, BraleZo.ReversiD.Models.ModelVisitor mVisitor, TurnStateMachine stateMachine)
    {
        // InvertRegion picks the non-turn side, and the pattern selects skills named PR_A followed
        // by a digit.
        var skills = GetSkill(BraleZo.ReversiD.Utils.BattleUtils.InvertRegion(mVisitor.TurnRegion), "PR_A\\d")
                      .ToList();
        skills.ForEach(skill => skill.Invoke(skill, mVisitor, stateMachine));
        // Stored so Presentation animates exactly the skills invoked here, which means Exec must
        // run before Presentation.
        visitor.Invoked_7B = skills;
    }

    internal override System.Collections.IEnumerator Presentation(RoutingVisitor visitor, BraleZo.ReversiD.Models.ModelVisitor modelVisitor, BraleZo.ReversiD.Presentations.PresentationVisitor pVisitor, TurnStateMachine stateMachine)
    {
        return BraleZo.ReversiD.Presentations.BattlePresentation.RegisterProtectionAura(pVisitor, modelVisitor, visitor.Invoked_7B);
    }
}
