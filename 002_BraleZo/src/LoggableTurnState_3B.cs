/*
 * Derives from TurnState_3B unchanged; construction just runs the base constructor.
 */
using BraleZo.ReversiD.Models;

internal class LoggableTurnState_3B : TurnState_3B
{
	public LoggableTurnState_3B()
	{
	}
}
