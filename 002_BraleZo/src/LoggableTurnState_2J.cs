/*
 * Derives from TurnState_2J unchanged; construction just runs the base constructor.
 */
using BraleZo.ReversiD.Models;

internal class LoggableTurnState_2J : TurnState_2J
{
	public LoggableTurnState_2J()
	{
	}
}
