/*
 * Defines conditional turn state "2J" with its label; its Exec override does nothing to the model.
 */
using BraleZo.ReversiD;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Presentations;
using BraleZo.ReversiD.Skills;

internal class TurnState_2J : TurnState
{
	public TurnState_2J() : base("2J", "スキル強化(オーラ)")
	{
		this.IsConditional = true;
	}

	internal override bool HasToBeExec(RoutingVisitor visitor, ModelVisitor mVisitor)
	{
		// The state runs only when at least one skill is queued in InvokingSkills.
		return this.InvokingSkills.Count > 0;
	}

	internal override void Exec(RoutingVisitor visitor, ModelVisitor mVisitor, TurnStateMachine stateMachine)
	{
	}
}
