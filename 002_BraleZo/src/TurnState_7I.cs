/// <summary>
/// Runs only once HasOpponentHeal has been set, by 7G or 7H here; the base condition is not
/// consulted.
/// </summary>
internal class TurnState_7I : TurnState
{
    public TurnState_7I()
        : base("7I", "相手HPバー更新（回復）")
    {
        IsConditional = true;
    }

    internal override bool HasToBeExec(RoutingVisitor visitor, BraleZo.ReversiD.Models.ModelVisitor mVisitor)
    {
        return visitor.HasOpponentHeal;
    }
}
