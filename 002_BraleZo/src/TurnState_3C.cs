/// <summary>
/// Registers turn state "3C" with its label and leaves IsConditional unset.
/// </summary>
internal class TurnState_3C : TurnState
{
	public TurnState_3C() : base("3C", "マス変更")
	{
	}
}
