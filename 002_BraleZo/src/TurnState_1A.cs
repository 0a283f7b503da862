/*
 * Registers turn state "1A" with its label and marks it conditional.
 */
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Skills;

internal class TurnState_1A : TurnState
{
	public TurnState_1A() : base("1A", "カウント(スキル)")
	{
		this.IsConditional = true;
	}
}
