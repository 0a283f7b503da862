/*
 * Derives from TurnState_8D unchanged; construction just runs the base constructor.
 */
using BraleZo.ReversiD.Models;

internal class LoggableTurnState_8D : TurnState_8D
{
	public LoggableTurnState_8D()
	{
	}
}
