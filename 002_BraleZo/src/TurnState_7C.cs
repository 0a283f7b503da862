/// <summary>
/// Conditional step that keeps all inherited behaviour but also requires the opponent's current HP
/// to be above zero.
/// </summary>
internal class TurnState_7C : TurnState
{
    public TurnState_7C()
        : base("7C", "防御（スキル）")
    {
        IsConditional = true;
    }

    internal override bool HasToBeExec(RoutingVisitor visitor, BraleZo.ReversiD.Models.ModelVisitor mVisitor)
    {
        return (base.HasToBeExec(visitor, mVisitor)
                && mVisitor.Opponent_CurrentHP > 0);
    }
}
