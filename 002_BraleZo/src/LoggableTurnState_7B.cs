/*
 * Derives from TurnState_7B unchanged; construction just runs the base constructor.
 */
using BraleZo.ReversiD.Models;

internal class LoggableTurnState_7B : TurnState_7B
{
	public LoggableTurnState_7B()
	{
	}
}
