/*
 * Derives from TurnState_7A unchanged; construction just runs the base constructor.
 */
using BraleZo.ReversiD.Models;

internal class LoggableTurnState_7A : TurnState_7A
{
	public LoggableTurnState_7A()
	{
	}
}
