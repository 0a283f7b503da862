/*
 * Closes a skill sequence. Exec fixes the penetrate flag and marks finished KillingSkills dead.
 * Presentation reverts the camera zoom for the skill stored in Invoked_4C.
 */
using System.Collections;
using UniLinq;
using BraleZo.ReversiD;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Presentations;
using BraleZo.ReversiD.Skills;
using BraleZo.ReversiD.Utils;

// 4G:カメラズームアウト
internal class TurnState_4G : TurnState
{
	public TurnState_4G()
		: base("4G", "カメラズームアウト")
	{
	}


	// 更新の処理
	internal override void Exec(RoutingVisitor visitor, ModelVisitor mVisitor, TurnStateMachine stateMachine)
	{
		mVisitor.FixPenetrateFlag();

		// A skill is spared only when it is both kept and started. For example, a kept skill that
		// has not started is still marked dead.
		KillingSkills.Where(skill => !skill.IsKeep || !skill.IsStarted).ToList().ForEach(skill => skill.IsDead = true);
	}


	// 演出
	internal override IEnumerator Presentation(RoutingVisitor visitor, ModelVisitor modelVisitor, PresentationVisitor pVisitor, TurnStateMachine stateMachine)
	{
		return BattlePresentation.RevertCamZoom(pVisitor, visitor.Invoked_4C);
	}

	// ----------------------------------------------------

	// クローン
	public override TurnState Clone()
	{
		return CloneInternal(new TurnState_4G());
	}
}
