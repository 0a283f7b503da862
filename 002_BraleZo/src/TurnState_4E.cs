/*
 * Handles combo activation. Each time HasToBeExec returns true it picks one eligible combo skill
 * and appends it to visitor.Invoked_Combos. Exec and Presentation then read that skill back with
 * Last(), so they depend on HasToBeExec having just succeeded. Because skills already in
 * Invoked_Combos are excluded, evaluating the state repeatedly moves on to the next eligible combo
 * each time.
 */
using System.Collections;
using System.Collections.Generic;
using UniLinq;
using BraleZo.ReversiD;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Presentations;
using BraleZo.ReversiD.Skills;
using BraleZo.ReversiD.Utils;

// 4E:コンボ発動中の処理
internal class TurnState_4E : TurnState
{
	public TurnState_4E()
		: base("4E", "コンボ発動")
	{
		// Marks this state as conditional; its HasToBeExec selects the combo and records it as a
		// side effect.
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
		if (visitor.Flines == null)
		{
			return false;
		}

		// A skill stays only if it is not already invoked, sits on a tail cell of the current flip
		// lines, can invoke, is neither prevented nor dead, and its combo is active. Example: if A
		// and B pass the other checks and A is already in Invoked_Combos, only B remains.
		var comboSkillList = InvokingSkills
			.Except(visitor.Invoked_Combos)
			.Where(skill => visitor.Flines.Tails.Any(cell => cell.Location.Equals(skill.Location)))
			.Where(skill => skill.CanInvoke(mVisitor, visitor) && skill.IsPrevented == false && skill.IsDead == false)
			.Where(mVisitor.TrapComboStatusManager.IsComboActive)
			.ToList();

		if (comboSkillList.Count == 0)
		{
			return false;
		}

		// 現在の発動コンボスキルを取り出す
		var comboSkill = comboSkillList[0];

		// 発動コンボスキルに現在発動するスキルを追加
		visitor.Invoked_Combos.Add(comboSkill);

		// Returning true leaves the chosen skill as the last entry of Invoked_Combos, which Exec
		// and Presentation rely on.
		return true;
	}


	// 更新の処理
	internal override void Exec(RoutingVisitor visitor, ModelVisitor mVisitor, TurnStateMachine stateMachine)
	{
		// 処理対象のスキルを取得
		var skill = visitor.Invoked_Combos.Last();

		// 発動位置に追加
		mVisitor.InvokedComboLoc.Add(skill.Location);

		// 処理済みのスキルに追加
		visitor.Invoked_4E.Add(skill);
		// The skill is recorded both as handled by this state and in the overall invoked list.
		visitor.Invoked_AllSkills.Add(skill);
	}


	// 演出
	internal override IEnumerator Presentation(RoutingVisitor visitor, ModelVisitor mVisitor, PresentationVisitor pVisitor, TurnStateMachine stateMachine)
	{
		// Presents the same last combo that Exec recorded.
		return BattlePresentation.Combo(pVisitor, visitor.Invoked_Combos.Last(), mVisitor);
	}

	// ----------------------------------------------------

	// クローン
	public override TurnState Clone()
	{
		return CloneInternal(new TurnState_4E());
	}
}
