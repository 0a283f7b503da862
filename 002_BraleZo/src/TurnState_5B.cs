/*
 * Ends skills on the cell that was just flipped and removes their visuals. Exec takes the location
 * of the last entry in Flipped and marks every skill there dead unless it has a FlippedSelf
 * condition. It stores all skills at that location in Invoked_5B. Presentation removes status
 * icons, keep-protection effects and undead effects in parallel. Both Exec and Presentation do
 * nothing while IsPassTraverse is set.
 */
using UniLinq;
using BraleZo.ReversiD;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Presentations;
using BraleZo.ReversiD.Skills;
using BraleZo.ReversiD.Utils;

// 5B:駒反転スキル
internal class TurnState_5B : TurnState
{
	public TurnState_5B()
		: base("5B", "駒反転")
	{
	}


	// 更新の処理
	internal override void Exec(RoutingVisitor visitor, ModelVisitor mVisitor, TurnStateMachine stateMachine)
	{
		if (mVisitor.IsPassTraverse)
		{
			return;
		}

		// Requires Flipped to hold the cell appended by the shot state.
		var flipLoc = visitor.Flipped.Last().Location;

		// 反転したセルと同座標のスキルの効果を終了させる
		var invoked_1H = stateMachine.AllSkills.Where(skill => skill.HasLocation && skill.Location.Equals(flipLoc)).ToList();
		invoked_1H.ForEach(skill =>
		{
			// Skills carrying a FlippedSelf condition survive the flip but are still included in
			// Invoked_5B.
			if (skill.GetSkillCondition<FlippedSelf>() == null)
			{
				skill.IsDead = true;
			}
		});
		// Because survivors are stored too, Presentation filters the list again.
		visitor.Invoked_5B = invoked_1H;
	}


	// 演出
	internal override System.Collections.IEnumerator Presentation(RoutingVisitor visitor, ModelVisitor modelVisitor, PresentationVisitor pVisitor, TurnStateMachine stateMachine)
	{
		// Mirrors the early return in Exec.
		if (modelVisitor.IsPassTraverse)
		{
			return Routine2.Empty();
		}

		// Icons go for skills that fail CTR_T verification or lack FlippedSelf, so a CTR_T skill
		// with FlippedSelf keeps its icon. Keep-protection effects go for PR_S skills without
		// FlippedSelf. Undead effects go for UND_S skills. Both effect removals skip
		// LifeTimeWatcherDef skills.
		return Routine2.Parallel(
			BattlePresentation.RemoveStatusIcons(
				visitor.Invoked_5B.Where(skill => !SkillUtils.SkillVerification(skill, SkillVerificationType.CTR_T) || skill.GetSkillCondition<FlippedSelf>() == null).ToList()
			),
			Routine2.Parallel(
				visitor.Invoked_5B
					.Where(skill => (skill.SkillDef is LifeTimeWatcherDef) == false)
					.Where(skill => SkillUtils.SkillVerification(skill, SkillVerificationType.PR_S) && skill.GetSkillCondition<FlippedSelf>() == null)
					.Select(skill => BattlePresentation.RemoveKeepProtectionEffects(modelVisitor, skill))
			),
			Routine2.Parallel(
				visitor.Invoked_5B
					.Where(skill => (skill.SkillDef is LifeTimeWatcherDef) == false)
					.Where(skill => SkillUtils.SkillVerification(skill, SkillVerificationType.UND_S))
					.Select(skill => BattlePresentation.RemoveUndeadEffects(modelVisitor, skill))
			)
		);
	}
	

	// クローン
	public override TurnState Clone()
	{
		return CloneInternal(new TurnState_5B());
	}
}
