/// <summary>
/// Runs only when the base condition holds and the opponent's HP is above zero; it sets
/// HasOpponentHeal, which enables 7I, before running the inherited behaviour.
/// </summary>
internal class TurnState_7H : TurnState
{
    public TurnState_7H()
        : base("7H", "回復（罠）")
    {
        IsConditional = true;
    }

    internal override bool HasToBeExec(RoutingVisitor visitor, BraleZo.ReversiD.Models.ModelVisitor mVisitor)
    {
        return (base.HasToBeExec(visitor, mVisitor)
                && mVisitor.Opponent_CurrentHP > 0);
    }

    internal override void Exec(RoutingVisitor visitor, BraleZo.ReversiD.Models.ModelVisitor mVisitor, TurnStateMachine stateMachine)
    {
        visitor.HasOpponentHeal = true;
        base.Exec(visitor, mVisitor, stateMachine);
    }
}
