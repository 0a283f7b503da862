/*
 * Derives from TurnState_7C unchanged; construction just runs the base constructor.
 */
using BraleZo.ReversiD.Models;

internal class LoggableTurnState_7C : TurnState_7C
{
	public LoggableTurnState_7C()
	{
	}
}
