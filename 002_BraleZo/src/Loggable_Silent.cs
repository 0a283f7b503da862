/*
 * Wraps Silent so that, after the base effect runs, it logs which skill was nullified.
 */
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Skills;
using BraleZo.ReversiD.Skills.Effects;
using System;
using System.Linq;

internal class Loggable_Silent : Silent
{
	public Loggable_Silent(string param = null)
	{
	}

	public override void Invoke(ISkill skill, ModelVisitor visitor, TurnStateMachine stateMachine, ICalcMethod method)
	{
		string arg = string.Format("{0}({1}) {2}", skill.Name, CommonDefinition.GetName(skill.Type), skill.UqId);
		base.Invoke(visitor, stateMachine, method);
		TurnState state = stateMachine.GetState("4E");
		// method.Value picks one skill queued in state 4E from a region other than the current
		// turn's; if it returns none, nothing is logged.
		ISkill skill2 = method.Value<ISkill>(state.InvokingSkills.Where((ISkill s) => s.Region != visitor.TurnRegion).ToList<ISkill>());
		if (skill2 == null) return;
		visitor.SetLog(string.Format("{0}によりスキル「{1} {2}」を無効化！", arg, skill2.Name, skill2.UqId));
	}
}
