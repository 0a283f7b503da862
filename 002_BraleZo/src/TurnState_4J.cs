/*
 * Handles skills that nullify combo, poison or trap skills. HasToBeExec fills Invoked_4J with
 * skills that can invoke and are not prevented. Exec invokes each one, and Presentation plays an
 * avoid animation per entry. The animation is chosen from the skill's FetchSkills filter and
 * applied to every skill in mVisitor.InvokedAvoidSkills.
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

// 4J:無効(コンボスキル・毒・罠)
internal class TurnState_4J : TurnState
{
	public TurnState_4J()
		: base("4J", "無効(コンボスキル・毒・罠)")
	{
		IsConditional = true;
	}


	// 行う条件の設定
	// ----------------------------------------------------
	internal override bool HasToBeExec(RoutingVisitor visitor, ModelVisitor mVisitor)
	{
		// Invoked_4J is overwritten on every check, even when the method then returns false.
		visitor.Invoked_4J = InvokingSkills
			.Where(skill => skill.CanInvoke(mVisitor, visitor))
			.Where(skill => !skill.IsPrevented)
			.ToList();

		// Runs only while the own HP is above zero and at least one skill qualifies.
		return mVisitor.Self_CurrentHP > 0 && visitor.Invoked_4J.Count > 0;
	}


	// 更新の処理
	internal override void Exec(RoutingVisitor visitor, ModelVisitor mVisitor, TurnStateMachine stateMachine)
	{
		// Each skill also receives every skill from the state machine as an argument.
		visitor.Invoked_4J.ForEach(skill => skill.Invoke(skill, mVisitor, stateMachine, stateMachine.AllSkills));
	}


	// 演出
	internal override IEnumerator Presentation(RoutingVisitor visitor, ModelVisitor mVisitor, PresentationVisitor pVisitor, TurnStateMachine stateMachine)
	{
		return Routine2.Parallel(
			visitor.Invoked_4J.Select(skill => AvoidPresentation(mVisitor, pVisitor, skill))
		);
	}

	// 発動したAvoid系スキルの演出を行う
	private IEnumerator AvoidPresentation(ModelVisitor mVisitor, PresentationVisitor pVisitor, ISkill skill)
	{
		// The filter that decides which animation to play lives on a FetchSkills method. Any other
		// method type logs an error with the placed skill and plays nothing.
		FetchSkills method = skill.Method as FetchSkills;
		if (method == null)
		{
			Debug.LogError(string.Format("has no FetchSkills.\n{0}", mVisitor.PlacedSkill));
			return Routine2.Empty();
		}

		var skillFilter = method.SkillFilter;
		return SkillToAvoidPresentation(mVisitor, pVisitor, skillFilter);
	}

	// コンボスキルのAvoid演出
	private IEnumerator SkillToAvoidPresentation(ModelVisitor mVisitor, PresentationVisitor pVisitor, SkillFilter skillFilter)
	{
		return Routine2.Parallel(mVisitor.InvokedAvoidSkills.Select(avoid =>
		{
			// The flags are tested in order: combo, then poison, then trap, and the first one set
			// decides the animation.
			if (skillFilter.IsCombo)
			{
				return BattlePresentation.AvoidComboSkill(mVisitor, pVisitor, avoid);
			}
			else if (skillFilter.IsPoison)
			{
				return BattlePresentation.AvoidPoisonSkill(mVisitor, pVisitor, avoid);
			}
			else if (skillFilter.IsTrap)
			{
				return BattlePresentation.AvoidTrap(mVisitor, pVisitor, avoid);
			}

			// Reached only when none of the three flags is set; that entry logs an error and
			// yields an empty routine.
			Debug.LogError(string.Format("skillFilter match any skill type.\n{0}", avoid));
			return Routine2.Empty();
		}));
	}

	// ----------------------------------------------------

	// クローン
	public override TurnState Clone()
	{
		return CloneInternal(new TurnState_4J());
	}
}
