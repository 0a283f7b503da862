/*
 * Conditional turn state "4I" whose presentation plays BattlePresentation.SetTrap.
 */
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Presentations;
using System.Collections;

internal class TurnState_4I : TurnState
{
	public TurnState_4I() : base("4I", "罠発動")
	{
		this.IsConditional = true;
	}

	internal override bool HasToBeExec(RoutingVisitor visitor, ModelVisitor mVisitor)
	{
		// The state runs only while both sides have HP above 0 and the placed skill is a trap; for
		// example, an opponent at 0 HP skips it.
		return mVisitor.Self_CurrentHP > 0 && mVisitor.Opponent_CurrentHP > 0 && mVisitor.PlacedSkill.IsTrap;
	}

	internal override IEnumerator Presentation(RoutingVisitor visitor, ModelVisitor modelVisitor, PresentationVisitor pVisitor, TurnStateMachine stateMachine)
	{
		return BattlePresentation.SetTrap(pVisitor, modelVisitor);
	}
}
