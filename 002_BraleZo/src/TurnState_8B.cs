/// <summary>
/// Runs only once 7F has set HasMazochisticDMG on the visitor; the base condition is not consulted.
/// </summary>
internal class TurnState_8B : TurnState
{
    public TurnState_8B()
        : base("8B", "自虐（スキル）")
    {
        IsConditional = true;
    }

    internal override bool HasToBeExec(RoutingVisitor visitor, BraleZo.ReversiD.Models.ModelVisitor mVisitor)
    {
        return visitor.HasMazochisticDMG;
    }
}
