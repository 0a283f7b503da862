/*
 * Defines a live battle skill: ids and flags, its effect, calc method and two conditions, board
 * location and region, and the ISkillDef behind it. Prevent, start, dead and summoned state sit
 * beside Invoke overloads and the CanStart and CanInvoke checks. Clone builds a flat copy that
 * includes the definition, and FixReference reconnects a copy taken from a card to the given cards
 * and skills.
 */
using System;
using System.Collections.Generic;
using BraleZo.ReversiD.Battles.Models;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Skills.Effects;

namespace BraleZo.ReversiD.Skills
{
	public interface ISkill
	{
		string Id { get;}
		string UqId { get;}
		string Name { get;}
		string Description { get;}
		bool Comboable { get;}
		bool IsTrap { get;}
		bool IsAura { get;}
		bool IsKeep { get;}
		bool NeedIcon { get; }

		/// <summary>
		/// Effect, Method and both conditions are objects here, where ISkillDef holds them as
		/// strings.
		/// </summary>
		ISkillEffect Effect { get;}
		ICalcMethod Method { get;}
		ISkillCondition Condition_Start { get;}
		ISkillCondition Condition { get;}

		int Level { get;}
		bool IsPrimary { get;}
		SkillType Type { get;}


		// 盤面上の現在位置
		ILocation Location{ get; }
		bool HasLocation{ get;}

		// 現在の適用範囲
		Region Region{ get;}	

		// 固有情報
		ISkillDef SkillDef{ get;}

		bool IsPrevented{ get;}
		bool IsStarted{ get; set;}		/// 条件文にStartと書かれたスキルのうち、一旦有効になったことがあるか
		bool IsDead{ get; set;}		/// 召喚されたスキルで、召喚者が死んだ
		bool IsComposite{ get;}
		bool IsSummonedSkill{ get; set;}

		// スキル効果を封じられる
		void Privent(bool eternal);
		void UnPrivent();

		// 条件スキルを差し替える
		void OverrideCondition_Start( ISkillCondition cond_start ) ;

		// スキル効果を適用する
		void Invoke(ISkill skill, ModelVisitor turnModel, SkillValueContext context, TurnStateMachine stateMachine);

		/// <summary>
		/// These overloads match ISkillEffect.Invoke but leave out the ICalcMethod argument.
		/// </summary>
		void Invoke( ISkill skill, ModelVisitor turnModel, TurnStateMachine stateMachine);
		void Invoke( ISkill skill, ModelVisitor turnModel, TurnStateMachine stateMachine, List<ISkill> allSkills);
		void Invoke(ISkill skill, ISkill targetSkill, ModelVisitor turnModel, TurnStateMachine stateMachine);

		/// <summary>
		/// Both checks take the same two visitors that ISkillCondition.CanInvoke receives.
		/// </summary>
		bool CanStart(ModelVisitor mVisitor, RoutingVisitor visitor);
		bool CanInvoke(ModelVisitor mVisitor, RoutingVisitor visitor);

		//固有情報を含む完全にフラットなSkillを生成する
		ISkill Clone();

		//CardからCloneされている場合に必要
		void FixReference(IEnumerable<ICard> allCards, IEnumerable<ISkill> allSkills);
	}
}
