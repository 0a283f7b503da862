/*
 * Extends TurnState_4I so that Exec first logs the trap cell taken from FLines.Head, when FLines
 * is set, and then runs the base Exec.
 */
using BraleZo.ReversiD.Models;

internal class LoggableTurnState_4I : TurnState_4I
{
	public LoggableTurnState_4I()
	{
	}

	internal override void Exec(RoutingVisitor visitor, ModelVisitor mVisitor, TurnStateMachine stateMachine)
	{
		if (mVisitor.FLines != null)
		{
			ICell head = mVisitor.FLines.Head;
			mVisitor.SetLog(string.Format("罠が<{0}, {1}>に設置された", head.Col, head.Row));
		}
		base.Exec(visitor, mVisitor, stateMachine);
	}
}
