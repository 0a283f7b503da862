/*
 * Derives from TurnState_7F unchanged; construction just runs the base constructor.
 */
using BraleZo.ReversiD.Models;

internal class LoggableTurnState_7F : TurnState_7F
{
	public LoggableTurnState_7F()
	{
	}
}
