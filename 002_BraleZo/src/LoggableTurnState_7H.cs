/*
 * Derives from TurnState_7H unchanged; construction just runs the base constructor.
 */
using BraleZo.ReversiD.Models;

internal class LoggableTurnState_7H : TurnState_7H
{
	public LoggableTurnState_7H()
	{
	}
}
