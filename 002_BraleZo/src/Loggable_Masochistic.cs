/*
 * Wraps Masochistic to log self-inflicted skill damage. It records SkillDMG_ToSelf, runs the base
 * effect, and in the DMG context logs the increase together with the skill and the affected side.
 */
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Skills;
using BraleZo.ReversiD.Skills.Effects;
using System;

internal class Loggable_Masochistic : Masochistic
{
	public Loggable_Masochistic(string param = null)
	{
	}

	public override void Invoke(ISkill skill, ModelVisitor visitor, SkillValueContext context, TurnStateMachine stateMachine, ICalcMethod method)
	{
		string arg = (!visitor.IsPlayersTurn) ? "相手" : "プレイヤー";
		string arg2 = string.Format("{0}({1}) {2}", skill.Name, CommonDefinition.GetName(skill.Type), skill.UqId);
		int skillDMG_ToSelf = visitor.SkillDMG_ToSelf;
		base.Invoke(skill, visitor, context, stateMachine, method);
		SkillValueContext skillValueContext = context;
		if (skillValueContext != SkillValueContext.ATK)
		{
			if (skillValueContext == SkillValueContext.DMG)
			{
				// For example, 30 before and 45 after logs 15, while the ATK context logs nothing.
				int num = visitor.SkillDMG_ToSelf - skillDMG_ToSelf;
				visitor.SetLog(string.Format("{0}により{1}に{2}自虐ダメージ！", arg2, arg, num));
			}
		}
	}
}
