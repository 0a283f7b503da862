/// <summary>
/// Counts how often the lead in HP percentage passes from one side to the other between two checks.
/// SimpleCount counts every such reversal; Count counts only those where this side's earlier
/// percentage was below 0.5. Clone copies both counters.
/// </summary>
public class ReversalCountModel
{
    public ReversalCountModel()
    {
        Count = 0;
        SimpleCount = 0;
    }

    public void CheckReversal(float exSelfHppercent, float currentSelfHppercent, float exEnemyHppercent, float currentEnemyHppercent)
    {
        // For example, 0.4 vs 0.3 before and 0.2 vs 0.25 after is a reversal that raises both
        // counters. A tie before or after is not counted.
        if (exSelfHppercent > exEnemyHppercent && currentSelfHppercent < currentEnemyHppercent ||
            exSelfHppercent < exEnemyHppercent && currentSelfHppercent > currentEnemyHppercent)
        {
            this.SimpleCount++;
            if (exSelfHppercent < 0.5f)
            {
                this.Count++;
            }
        }
    }

    public int Count { get; set; }

    public int SimpleCount { get; private set; }

    public ReversalCountModel Clone()
    {
        ReversalCountModel model = new ReversalCountModel();
        model.Count = Count;
        model.SimpleCount = SimpleCount;
        return model;
    }
}
