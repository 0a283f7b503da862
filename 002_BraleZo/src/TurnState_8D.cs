/// <summary>
/// Keeps the inherited condition and behaviour, but first sets HasPlayerHeal on the visitor so
/// steps reading that flag can react.
/// </summary>
internal class TurnState_8D : TurnState
{
    public TurnState_8D()
        : base("8D", "回復（スキル）")
    {
        IsConditional = true;
    }

    internal override void Exec(RoutingVisitor visitor, BraleZo.ReversiD.Models.ModelVisitor mVisitor, TurnStateMachine stateMachine)
    {
        visitor.HasPlayerHeal = true;
        base.Exec(visitor, mVisitor, stateMachine);
    }
}
