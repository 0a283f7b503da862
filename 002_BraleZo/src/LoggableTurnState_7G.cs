/*
 * Derives from TurnState_7G unchanged; construction just runs the base constructor.
 */
using BraleZo.ReversiD.Models;

internal class LoggableTurnState_7G : TurnState_7G
{
	public LoggableTurnState_7G()
	{
	}
}
