/*
 * Derives from TurnState_8B unchanged; construction just runs the base constructor.
 */
using BraleZo.ReversiD.Models;

internal class LoggableTurnState_8B : TurnState_8B
{
	public LoggableTurnState_8B()
	{
	}
}
