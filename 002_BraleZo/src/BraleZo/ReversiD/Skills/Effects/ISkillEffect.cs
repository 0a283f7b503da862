/*
 * Defines a skill effect with its owner's UqId (null when none), a settable bonus, a param string
 * and a type. Four Invoke overloads apply it to a turn model and state machine through an
 * ICalcMethod.
 */
using System.Collections.Generic;
using BraleZo.ReversiD.Common;

namespace BraleZo.ReversiD.Skills.Effects
{
	public interface ISkillEffect
	{
		string SkillUqId { get; set; }	// このEffectを保持しているSkillのUqId (なければnull)
		float Bonus { get; set; }
		string Param { get; }
		SkillType Type { get; } // 最もプライオリティの高いSkillType

		/// <summary>
		/// Only this overload takes a SkillValueContext: ATK, DMG or HEAL.
		/// </summary>
		void Invoke(ISkill skill, Battles.Models.ModelVisitor turnModel, SkillValueContext context, Battles.Models.TurnStateMachine stateMachine, ICalcMethod method);
		void Invoke( ISkill skill, Battles.Models.ModelVisitor turnModel, Battles.Models.TurnStateMachine stateMachine, ICalcMethod method);
		/// <summary>
		/// This overload also receives the full list of skills.
		/// </summary>
		void Invoke(ISkill skill, Battles.Models.ModelVisitor turnModel, Battles.Models.TurnStateMachine stateMachine, List<ISkill> allSkills, ICalcMethod method);
		/// <summary>
		/// This overload adds a second skill as the target.
		/// </summary>
		void Invoke(ISkill skill, ISkill targetSkill, Battles.Models.ModelVisitor turnModel, Battles.Models.TurnStateMachine stateMachine, ICalcMethod method);
	}
}
