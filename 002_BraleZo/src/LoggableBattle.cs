/*
 * Subclasses skill effects and turn states to add human-readable battle log lines through SetLog
 * on the ModelVisitor, while still running the base behaviour. The effect wrappers read a value
 * before base.Invoke and log the difference after it, so each message shows what that one
 * invocation changed. LoggableTurnState.GetLoggableState maps a TurnState_X instance to a new
 * LoggableTurnState_X by type name through reflection. Each wrapper class name must therefore
 * follow that pattern and keep a public parameterless constructor; wrappers with an empty body add
 * no log lines and exist under the name that mapping looks for.
 */
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;

using System;

using Skills = BraleZo.ReversiD.Skills;


class Loggable_Burn : Skills.Effects.Burn
{
	public Loggable_Burn(string param = null)
	{
	}
	public override void Invoke(Skills.ISkill skill, ModelVisitor visitor, TurnStateMachine stateMachine, Skills.ICalcMethod method)
	{
		// On the player's turn the damage target is labelled as the opponent (相手), otherwise as
		// the player (プレイヤー).
		var s = (visitor.IsPlayersTurn) ? "相手" : "プレイヤー";
		var skillName = string.Format("{0}({1}) {2}", skill.Name, BraleZo.ReversiD.Common.CommonDefinition.GetName(skill.Type), skill.UqId);
		// Damage from this call is SkillDMG_ToOpponent after base.Invoke minus before it; e.g. 40
		// before and 65 after logs 25.
		var dmgBefore = visitor.SkillDMG_ToOpponent;
		base.Invoke(skill, visitor, stateMachine, method);
		var dmgCurrent = visitor.SkillDMG_ToOpponent - dmgBefore;
		visitor.SetLog(string.Format("{0}により{1}に{2}ダメージ！", skillName, s, dmgCurrent));
	}
}
class Loggable_Poison : Skills.Effects.Poison
{
	public Loggable_Poison(string param = null)
	{
	}
	public override void Invoke(Skills.ISkill skill, ModelVisitor visitor, TurnStateMachine stateMachine, Skills.ICalcMethod method)
	{
		var s = (visitor.IsPlayersTurn) ? "相手" : "プレイヤー";
		var skillName = string.Format("{0}({1}) {2}", skill.Name, BraleZo.ReversiD.Common.CommonDefinition.GetName(skill.Type), skill.UqId);
		// Same before-and-after difference as Loggable_Burn, logged as poison damage.
		var dmgBefore = visitor.SkillDMG_ToOpponent;
		base.Invoke(skill, visitor, stateMachine, method);
		var dmgCurrent = visitor.SkillDMG_ToOpponent - dmgBefore;
		visitor.SetLog(string.Format("{0}により{1}に{2}毒ダメージ！", skillName, s, dmgCurrent));
	}
}
class Loggable_Avoid : Skills.Effects.Avoid
{
	public Loggable_Avoid(string param = null)
	{
	}
	public override void Invoke(Skills.ISkill skill, ModelVisitor visitor, TurnStateMachine stateMachine, System.Collections.Generic.List<Skills.ISkill> allSkills, Skills.ICalcMethod method)
	{
		var skillName = string.Format("{0}({1}) {2}", skill.Name, BraleZo.ReversiD.Common.CommonDefinition.GetName(skill.Type), skill.UqId);
		base.Invoke(skill, visitor, stateMachine, allSkills, method);
		// Evaluates method.Value again after base.Invoke to list the skills that were nullified. A
		// null or empty list writes only a debug log and no battle log line.
		var targetSkills = method.Value(visitor, skill, allSkills);
		if (null == targetSkills || 0 == targetSkills.Count)
		{
			UnityEngine.Debug.Log("maybe Aboid effect's failed");
			return;
		}
		var targetSkillInfo = string.Empty;
		// Appends one "name UqId," line per nullified skill to the log text.
		targetSkills.ForEach(s => targetSkillInfo += string.Format("{0} {1},\n", s.Name, s.UqId));
		visitor.SetLog(string.Format("{0}によりスキル無効化！無効化されたスキル↓\n{1}", skillName, targetSkillInfo));
		return;
	}
}
class Loggable_ExpandHP : Skills.Effects.ExpandHP
{
	public Loggable_ExpandHP(string param = null)
	{
	}
	public override void Invoke(Skills.ISkill skill, ModelVisitor visitor, TurnStateMachine stateMachine, Skills.ICalcMethod method)
	{
		// The label is the reverse of the damage effects: the player on the player's turn,
		// matching Self_TotalHP read below.
		var s = (visitor.IsPlayersTurn) ? "プレイヤー" : "相手";
		var skillName = string.Format("{0}({1}) {2}", skill.Name, BraleZo.ReversiD.Common.CommonDefinition.GetName(skill.Type), skill.UqId);
		// The logged increase is Self_TotalHP after minus before; e.g. 300 before and 350 after
		// logs 50.
		var dmgBefore = visitor.Self_TotalHP;
		base.Invoke(skill, visitor, stateMachine, method);
		var dmgCurrent = visitor.Self_TotalHP - dmgBefore;
		visitor.SetLog(string.Format("{0}により{1}の最大HPが{2}増加！", skillName, s, dmgCurrent));
	}
}
class Loggable_SkillParamChanger : Skills.Effects.SkillParamChanger
{
	public Loggable_SkillParamChanger(string param = null)
	{
	}
}

class Loggable_LockEntry : Skills.Effects.LockEntry
{
	public Loggable_LockEntry(string param = null)
	{
	}
	public override void Invoke(Skills.ISkill skill, ModelVisitor turnModel, TurnStateMachine stateMachine, Skills.ICalcMethod method)
	{
		var s = (turnModel.IsPlayersTurn) ? "相手" : "プレイヤー";
		base.Invoke(skill, turnModel, stateMachine, method);
		var deck = turnModel.Deck_self;
		// After base.Invoke, reads the first entry of the own deck's BackStage and logs it as the
		// piece that must be played next turn.
		var entry = deck.BackStage.Entries[0];
		turnModel.SetLog(string.Format("{0}は次のターンで手駒[{1} {2}]を必ず出さなければならない！", s, entry.Name_JP, entry.UqId));
		return;
	}
}
class Loggable_CellModifier : Skills.Effects.CellModifier
{
	/// <summary>
	/// Passes param through to the CellModifier constructor.
	/// </summary>
	public Loggable_CellModifier(string param = null) : base(param)
	{
	}
}
class Loggable_Clock : Skills.Effects.Clock
{
	public Loggable_Clock(ISkillDef target, Skills.Effects.ClockType clockType, string param) : base(target, clockType, param)
	{
	}
	public override void Invoke(Skills.ISkill skill, ModelVisitor turnModel, TurnStateMachine stateMachine, Skills.ICalcMethod method)
	{
		base.Invoke(skill, turnModel, stateMachine, method);
	}
}
public static class LoggableTurnState
{
	/// <summary>
	/// Takes the part of the type name after the first underscore, so TurnState_3A gives "3A" and
	/// then LoggableTurnState_3A. Type.GetType with a namespace-less name can find these global
	/// classes here. Only the type is used, so the returned instance is freshly constructed and
	/// holds none of the original state's fields.
	/// </summary>
	public static TurnState GetLoggableState(TurnState state)
	{
		var type = state.GetType();
		var stateName = type.Name;
		try
		{
			var name = stateName.Split('_')[1];
			var loggableStateName = "LoggableTurnState_" + name;
			var loggableStateType = Type.GetType(loggableStateName);
			var loggableState = Activator.CreateInstance(loggableStateType) as TurnState;
			if (null == loggableState)
			{
				throw new Exception("failed create LoggableTurnState with " + stateName);
			}
			return loggableState;
		}
		catch (Exception e)
		{
			// Any failure returns the original state unchanged, such as a name without an
			// underscore, no matching class, or an instance that is not a TurnState.
			UnityEngine.Debug.LogError(e);
			return state;
		}
	}
}

class LoggableTurnState_Start : TurnState_Start
{
	public LoggableTurnState_Start(){}
}
class LoggableTurnState_End : TurnState_End
{
	public LoggableTurnState_End(){}
}
class LoggableTurnState_2A : TurnState_2A
{
	public LoggableTurnState_2A(){}
}
class LoggableTurnState_2B : TurnState_2B
{
	public LoggableTurnState_2B(){}
}
class LoggableTurnState_2C : TurnState_2C
{
	public LoggableTurnState_2C(){}
}
class LoggableTurnState_2D : TurnState_2D
{
	public LoggableTurnState_2D(){}
}
class LoggableTurnState_2E : TurnState_2E
{
	public LoggableTurnState_2E(){}
}
class LoggableTurnState_2F : TurnState_2F
{
	public LoggableTurnState_2F(){}
	
}
class LoggableTurnState_2G : TurnState_2G
{
	public LoggableTurnState_2G(){}
}
class LoggableTurnState_2H : TurnState_2H
{
	public LoggableTurnState_2H(){}
}
class LoggableTurnState_2I : TurnState_2I
{
	public LoggableTurnState_2I(){}
}
class LoggableTurnState_2K : TurnState_2K
{
	public LoggableTurnState_2K(){}
}
class LoggableTurnState_3A : TurnState_3A
{
	public LoggableTurnState_3A(){}
	
	/// <summary>
	/// Logs the placed cell from FLines.Head before base.Exec, so this line precedes anything the
	/// base step logs. It is skipped when FLines is null.
	/// </summary>
	internal override void Exec(RoutingVisitor visitor, ModelVisitor mVisitor, TurnStateMachine stateMachine)
	{
		if (null != mVisitor.FLines)
		{
			var head = mVisitor.FLines.Head;
			mVisitor.SetLog(string.Format("駒が<{0}, {1}>に配置された", head.Col, head.Row));
		}
		base.Exec(visitor, mVisitor, stateMachine);
	}
}
class LoggableTurnState_3D : TurnState_3D
{
	public LoggableTurnState_3D(){}
}
class LoggableTurnState_3E : TurnState_3E
{
	public LoggableTurnState_3E(){}
}
class LoggableTurnState_3F : TurnState_3F
{
	public LoggableTurnState_3F(){}
}
class LoggableTurnState_3G : TurnState_3G
{
	public LoggableTurnState_3G(){}
}
class LoggableTurnState_3H : TurnState_3H
{
	public LoggableTurnState_3H(){}
}
class LoggableTurnState_4A : TurnState_4A
{
	public LoggableTurnState_4A(){}
}
class LoggableTurnState_4B : TurnState_4B
{
	public LoggableTurnState_4B(){}
}
class LoggableTurnState_4C : TurnState_4C
{
	public LoggableTurnState_4C(){}
	
	internal override void Exec(RoutingVisitor visitor, ModelVisitor mVisitor, TurnStateMachine stateMachine)
	{
		// Writes a fixed message before the base step runs, so it comes first in the log for this
		// state.
		mVisitor.SetLog("スキルが発動した(バフ、オーラ無効、 最大HP増加、自虐)");
		base.Exec(visitor, mVisitor, stateMachine);
	}
}
class LoggableTurnState_4D : TurnState_4D
{
	public LoggableTurnState_4D(){}
	
	internal override void Exec(RoutingVisitor visitor, ModelVisitor mVisitor, TurnStateMachine stateMachine)
	{
		// Same pattern as LoggableTurnState_4C, with a message for execution instead of
		// activation.
		mVisitor.SetLog("スキルが実行された(バフ、オーラ無効、 最大HP増加、自虐)");
		base.Exec(visitor, mVisitor, stateMachine);
	}
}
class LoggableTurnState_4E : TurnState_4E
{
	public LoggableTurnState_4E(){}
	
	internal override void Exec(RoutingVisitor visitor, ModelVisitor mVisitor, TurnStateMachine stateMachine)
	{
		if (null != mVisitor.FLines)
		{
			var head = mVisitor.FLines.Head;
			// Logs the combo's head cell from FLines before base.Exec; no line is written when
			// FLines is null.
			mVisitor.SetLog(string.Format("<{0},{1}>のコンボが発動した(バフ、オーラ無効、 最大HP増加、自虐)", head.Col, head.Row));
		}
		base.Exec(visitor, mVisitor, stateMachine);
	}
}
class LoggableTurnState_4F : TurnState_4F
{
	public LoggableTurnState_4F(){}
	
	internal override void Exec(RoutingVisitor visitor, ModelVisitor mVisitor, TurnStateMachine stateMachine)
	{
		if (null != mVisitor.FLines)
		{
			var head = mVisitor.FLines.Head;
			// Same as LoggableTurnState_4E, with a message for execution instead of activation.
			mVisitor.SetLog(string.Format("<{0},{1}>のコンボが実行された(バフ、オーラ無効、 最大HP増加、自虐)", head.Col, head.Row));
		}
		base.Exec(visitor, mVisitor, stateMachine);
	}
}
class LoggableTurnState_4G : TurnState_4G
{
	public LoggableTurnState_4G(){}
}
class LoggableTurnState_4H : TurnState_4H
{
	public LoggableTurnState_4H(){}
}
class LoggableTurnState_4J : TurnState_4J
{
	public LoggableTurnState_4J(){}
}
class LoggableTurnState_5A : TurnState_5A
{
	public LoggableTurnState_5A(){}
}
class LoggableTurnState_5B : TurnState_5B
{
	public LoggableTurnState_5B(){}
}
class LoggableTurnState_5C : TurnState_5C
{
	public LoggableTurnState_5C(){}
}
class LoggableTurnState_5D : TurnState_5D
{
	public LoggableTurnState_5D(){}
}
class LoggableTurnState_5E : TurnState_5E
{
	public LoggableTurnState_5E(){}
}
class LoggableTurnState_5F : TurnState_5F
{
	public LoggableTurnState_5F(){}
	
	internal override void Exec(RoutingVisitor visitor, ModelVisitor mVisitor, TurnStateMachine stateMachine)
	{
		// Writes a fixed message for the heal, damage and drain step before the base step runs.
		mVisitor.SetLog("スキルが実行された(回復、ダメージ、ドレイン)");
		base.Exec(visitor, mVisitor, stateMachine);
	}
}
class LoggableTurnState_5G : TurnState_5G
{
	public LoggableTurnState_5G(){}
}
class LoggableTurnState_5H : TurnState_5H
{
	public LoggableTurnState_5H(){}
}
class LoggableTurnState_6A : TurnState_6A
{
	public LoggableTurnState_6A(){}
}
class LoggableTurnState_7D : TurnState_7D
{
	public LoggableTurnState_7D(){}
}
class LoggableTurnState_7E : TurnState_7E
{
	public LoggableTurnState_7E(){}
}
class LoggableTurnState_8F : TurnState_8F
{
	public LoggableTurnState_8F(){}
}
class LoggableTurnState_9A : TurnState_9A
{
	public LoggableTurnState_9A(){}
}
class LoggableTurnState_9B : TurnState_9B
{
	public LoggableTurnState_9B(){}
}
class LoggableTurnState_9C : TurnState_9C
{
	public LoggableTurnState_9C(){}
}
class LoggableTurnState_10A : TurnState_10A
{
	public LoggableTurnState_10A(){}
}
class LoggableTurnState_10B : TurnState_10B
{
	public LoggableTurnState_10B(){}
}
