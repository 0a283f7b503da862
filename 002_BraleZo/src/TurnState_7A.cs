/*
 * Conditional turn state "7A". Exec runs every invokable skill that matches the PR_T pattern, and
 * Presentation plays ProtectionEffect for those skills.
 */
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Presentations;
using BraleZo.ReversiD.Skills;
using System.Collections;
using System.Linq;

internal class TurnState_7A : TurnState
{
	public TurnState_7A() : base("7A", "防御（罠）")
	{
		this.IsConditional = true;
	}

	internal override bool HasToBeExec(RoutingVisitor visitor, ModelVisitor mVisitor)
	{
		// Also requires the opponent's HP to be above 0.
		return base.HasToBeExec(visitor, mVisitor) && mVisitor.Opponent_CurrentHP > 0;
	}

	internal override void Exec(RoutingVisitor visitor, ModelVisitor mVisitor, TurnStateMachine stateMachine)
	{
		var list = (from skill in base.GetSkill(new string[]
		{
			"PR_T\\d_?.*"
		})
		where skill.CanInvoke(mVisitor, visitor)
		select skill).ToList<ISkill>();
		// Presentation reads this list, so Exec must run first for the same visitor.
		visitor.Invoked_7A = list;
		list.ForEach(delegate(ISkill skill)
		{
			skill.Invoke(skill, mVisitor, stateMachine);
			// Each skill is marked dead right after it runs.
			skill.IsDead = true;
		});
	}

	internal override IEnumerator Presentation(RoutingVisitor visitor, ModelVisitor modelVisitor, PresentationVisitor pVisitor, TurnStateMachine stateMachine)
	{
		return BattlePresentation.ProtectionEffect(pVisitor, visitor.Invoked_7A, modelVisitor);
	}
}
