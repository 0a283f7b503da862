/*
 * Plays the on-board particle effect for the skill stored in Invoked_4C. It runs only when that
 * field is set, and it overrides only the presentation.
 */
using System.Collections;
using UnityEngine;
using BraleZo.ReversiD;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Presentations;
using BraleZo.ReversiD.Skills;
using BraleZo.ReversiD.Utils;

// 4H:盤上スキルパーティクル
internal class TurnState_4H : TurnState
{
	public TurnState_4H()
		: base("4H", "盤上スキルパーティクル")
	{
		IsConditional = true;
	}


	// 行う条件の設定
	// ----------------------------------------------------
	internal override bool HasToBeExec(RoutingVisitor visitor, ModelVisitor mVisitor)
	{
		return visitor.Invoked_4C != null;
	}



	// 演出
	internal override IEnumerator Presentation(RoutingVisitor visitor, ModelVisitor modelVisitor, PresentationVisitor pVisitor, TurnStateMachine stateMachine)
	{
		var skill = visitor.Invoked_4C;
		var playerRegion = modelVisitor.PlayersRegion;
		// The effect id depends on both the skill and whose turn it is.
		var fxId = ParticleManager.GetFxIdBySkill(skill, modelVisitor.IsPlayersTurn);

		// The single effect is placed at the region origin with unit scale and no rotation.
		// incCount is true only for kept skills that are not traps.
		return Routine2.Parallel(
			BattlePresentation.FXOnBoard(
				region: playerRegion,
				invoker: modelVisitor.IsPlayersTurn,
				skill: skill,
				fxId: fxId,
				pos: Vector3.zero,
				scl: Vector3.one,
				angle: Quaternion.identity,
				incCount: skill.IsKeep && !skill.IsTrap
			)
		);
	}

	// ----------------------------------------------------

	// クローン
	public override TurnState Clone()
	{
		return CloneInternal(new TurnState_4H());
	}
}
