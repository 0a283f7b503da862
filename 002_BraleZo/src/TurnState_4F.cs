/*
 * Applies the effect of the combo most recently recorded by the combo activation state, but only
 * when that skill is in this state's InvokingSkills. Only BUFF, EXPAND_HP and PENETRATE skills are
 * invoked. Any other type is skipped in Exec and gets an empty routine in Presentation. Every
 * method reads Invoked_Combos.Last(), so the list must already hold an entry.
 */
using System.Collections;
using UniLinq;
using UnityEngine;
using BraleZo.ReversiD;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Presentations;
using BraleZo.ReversiD.Skills;
using BraleZo.ReversiD.Utils;

// 4F:コンボ発動中の処理（バフ）
internal class TurnState_4F : TurnState
{
	public TurnState_4F()
		: base("4F", "バフ（コンボ）/ 最大HP増加（コンボ）/ 貫通（スキル）")
	{
		IsConditional = true;
	}


	// 行う条件の設定
	// ----------------------------------------------------
	internal override bool HasToBeExec(RoutingVisitor visitor, ModelVisitor mVisitor)
	{
		if (InvokingSkills == null || InvokingSkills.Count == 0)
		{
			return false;
		}

		// Expects Invoked_Combos to be non-empty; the check is whether the latest combo belongs to
		// this state.
		var skill = visitor.Invoked_Combos.Last();
		return InvokingSkills.Contains(skill);
	}


	// 更新の処理
	internal override void Exec(RoutingVisitor visitor, ModelVisitor mVisitor, TurnStateMachine stateMachine)
	{
		var skill = visitor.Invoked_Combos.Last();
		// BUFF, EXPAND_HP and PENETRATE share the same invocation. Other types fall through
		// without effect.
		switch (skill.Type)
		{
			case SkillType.BUFF:
			case SkillType.EXPAND_HP:
			case SkillType.PENETRATE:
				skill.Invoke(skill, mVisitor, stateMachine);
				break;
		}
	}


	// 演出
	internal override IEnumerator Presentation(RoutingVisitor visitor, ModelVisitor modelVisitor, PresentationVisitor pVisitor, TurnStateMachine stateMachine)
	{
		var skill = visitor.Invoked_Combos.Last();
		if (skill.Type == SkillType.BUFF || skill.Type == SkillType.PENETRATE)
		{
			// BUFF and PENETRATE share the buff display. The buff to show is looked up by the
			// current card's UqId together with the skill.
			return BattlePresentation.BuffDisplay(pVisitor, modelVisitor, BuffRegistry.GetBuffAt(modelVisitor.Card.UqId, skill), skill);
		}
		else if (skill.Type == SkillType.EXPAND_HP)
		{
			return BattlePresentation.ExpandHP(pVisitor, modelVisitor, skill);
		}
		// Any other skill type plays nothing.
		return Routine2.Empty();
	}

	// ----------------------------------------------------

	// クローン
	public override TurnState Clone()
	{
		return CloneInternal(new TurnState_4F());
	}
}
