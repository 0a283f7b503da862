/*
 * Registers turn state "3B" with its label and marks it conditional.
 */
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Skills;
using UniLinq;

internal class TurnState_3B : TurnState
{
	public TurnState_3B() : base("3B", "マス変更（罠）")
	{
		this.IsConditional = true;
	}
}
