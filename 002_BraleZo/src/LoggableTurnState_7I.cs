/*
 * Derives from TurnState_7I unchanged; construction just runs the base constructor.
 */
using BraleZo.ReversiD.Models;

internal class LoggableTurnState_7I : TurnState_7I
{
	public LoggableTurnState_7I()
	{
	}
}
