/*
 * Derives from TurnState_3C unchanged; construction just runs the base constructor.
 */
using BraleZo.ReversiD.Models;

internal class LoggableTurnState_3C : TurnState_3C
{
	public LoggableTurnState_3C()
	{
	}
}
