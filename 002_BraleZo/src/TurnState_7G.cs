/*
 * Heal-aura step. HasToBeExec picks the first HL_A skill that can currently be invoked, stores it
 * on the visitor and reports whether one exists. Exec and Presentation both use that stored skill,
 * so they rely on HasToBeExec having run first.
 */
using UniLinq;

internal class TurnState_7G : TurnState
{
    public TurnState_7G()
        : base("7G", "回復（オーラ）")
    {
        IsConditional = true;
    }

    internal override bool HasToBeExec(RoutingVisitor visitor, BraleZo.ReversiD.Models.ModelVisitor mVisitor)
    {
        // Unlike its sibling steps, this condition does not consult base.HasToBeExec.
        var aHeal = GetSkill("HL_A\\d_?.*")
                        .Where(skill => skill.CanInvoke(mVisitor, visitor))
                        .FirstOrDefault();
        visitor.Invoked_7G = aHeal;
        return null != aHeal;
    }

    internal override void Exec(RoutingVisitor visitor, BraleZo.ReversiD.Models.ModelVisitor mVisitor, TurnStateMachine stateMachine)
    {
        // Flags opponent healing so the 7I HP-bar step runs.
        visitor.HasOpponentHeal = true;
        visitor.Invoked_7G.Invoke(visitor.Invoked_7G, mVisitor, stateMachine);
    }

    internal override System.Collections.IEnumerator Presentation(RoutingVisitor visitor, BraleZo.ReversiD.Models.ModelVisitor modelVisitor, BraleZo.ReversiD.Presentations.PresentationVisitor pVisitor, TurnStateMachine stateMachine)
    {
        return BraleZo.ReversiD.Presentations.BattlePresentation.HealAuraEffect(pVisitor, modelVisitor, new System.Collections.Generic.List<BraleZo.ReversiD.Skills.ISkill>() { visitor.Invoked_7G });
    }

}
