/*
 * Derives from TurnState_1A unchanged; construction just runs the base constructor.
 */
using BraleZo.ReversiD.Models;

internal class LoggableTurnState_1A : TurnState_1A
{
	public LoggableTurnState_1A()
	{
	}
}
