/*
 * Swaps a skill effect for a subclass that also writes a readable log line. The subclass is looked
 * up by reflection as "Loggable_" plus the effect's runtime type name. It is built with the
 * effect's parameter, or with target, clock type and parameter for a Clock. Any failure logs an
 * error and returns the original effect. Each subclass notes visitor values, runs the base Invoke,
 * then logs the change it measured through SetLog.
 */
using System;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Skills;
using BraleZo.ReversiD.Skills.Effects;

public static class LoggableSkillEffect
{
	public static ISkillEffect GetLoggableSkillEffect(ISkillEffect effect)
	{
		var type = effect.GetType();
		var name = type.Name;

		try
		{
			var className = "Loggable_" + name;
			// A bare type name is searched in the calling assembly and the core library, which
			// finds the global Loggable_ classes here. If no type is found, t is null and
			// CreateInstance throws into the catch below.
			var t = Type.GetType(className);
			var clock = effect as Clock;
			// Clock effects need three constructor arguments, and all other effects get only the
			// parameter.
			ISkillEffect effect_ = clock == null
				? Activator.CreateInstance(t, new [] { effect.Param }) as ISkillEffect
				: Activator.CreateInstance(t, new object[] { clock.Target, clock.ClockType, effect.Param }) as ISkillEffect;
			// The as cast yields null when the created object is not an ISkillEffect.
			if (effect_ == null) throw new Exception(string.Format("failed create LoggableSkillEffect with {0}", name));
			return effect_;
		}
		catch (Exception ex)
		{
			UnityEngine.Debug.LogError(string.Format("failed create LoggableSkillEffect with {0}\n{1}", name, ex));
			// Returning the original effect keeps the skill working, only without its log line.
			return effect;
		}
	}
}

class Loggable_MockEffect : MockEffect
{
	/// <summary>
	/// The parameter is ignored and the base is built without arguments.
	/// </summary>
	public Loggable_MockEffect(string param = null) : base() {}
}

class Loggable_DeBuff : DeBuff
{
	public Loggable_DeBuff(string param = null) : base(param) {}

	public override void Invoke(ISkill skill, ModelVisitor visitor, TurnStateMachine stateMachine, ICalcMethod method)
	{
		var opponent = !visitor.IsPlayersTurn ? "プレイヤー" : "相手";

		var skillStr = string.Format("{0}({1}) {2}", skill.Name, CommonDefinition.GetName(skill.Type), skill.UqId);
		// The debuff multiplier is the ratio of Buff_Bonus after and before the base call. For
		// example, 1.0 falling to 0.8 gives 0.8, logged as a 20 percent reduction.
		var beforeMulti = visitor.Buff_Bonus;

		base.Invoke(skill, visitor, stateMachine, method);

		var multi = visitor.Buff_Bonus / beforeMulti;
		// PLACED names the placed piece, BACKSTAGE the side's hand pieces, and any other range
		// that side's pieces on the board.
		var rangeStr = _range == SkillRange.PLACED ? "配置ゴマ" : _range == SkillRange.BACKSTAGE ? string.Format("{0}の手駒", opponent) : string.Format("{0}の盤面上の駒", opponent);
		visitor.SetLog(string.Format("{0}により{1}のATKが{2:P0}減少", skillStr, rangeStr, 1 - multi));
	}
}

class Loggable_Buff : Buff
{
	public Loggable_Buff(string param = null) : base(param) {}

	public override void Invoke(ISkill skill, ModelVisitor visitor, TurnStateMachine stateMachine, ICalcMethod method)
	{
		var opponent = !visitor.IsPlayersTurn ? "相手" : "プレイヤー";

		var skillStr = string.Format("{0}({1}) {2}", skill.Name, CommonDefinition.GetName(skill.Type), skill.UqId);
		var beforeMulti = visitor.Buff_Bonus;

		base.Invoke(skill, visitor, stateMachine, method);

		var multi = visitor.Buff_Bonus / beforeMulti;
		var rangeStr = _range == SkillRange.PLACED ? "配置ゴマ" : _range == SkillRange.BACKSTAGE ? string.Format("{0}の手駒", opponent) : string.Format("{0}の盤面上の駒", opponent);
		// With Buff_Bonus going from 1.0 to 1.5, multi is 1.5. The two format strings differ only
		// in wording for the PLACED range.
		visitor.SetLog(string.Format(_range == SkillRange.PLACED ? "{0}により{1}のATKが{2}倍強化" : "{0}により{1}のATKが{2}倍に強化", skillStr, rangeStr, multi));
	}
}

class Loggable_Heal : Heal
{
	public Loggable_Heal(string param = null) : base() {}

	public override void Invoke(ISkill skill, ModelVisitor visitor, TurnStateMachine stateMachine, ICalcMethod method)
	{
		var player = !visitor.IsPlayersTurn ? "相手" : "プレイヤー";
		var opponent = !visitor.IsPlayersTurn ? "プレイヤー" : "相手";

		var skillStr = string.Format("{0}({1}) {2}", skill.Name, CommonDefinition.GetName(skill.Type), skill.UqId);
		var beforeToSelf = visitor.SkillDMG_ToSelf;
		var beforeToOppB = visitor.SkillDMG_ToOpponent;

		base.Invoke(skill, visitor, stateMachine, method);

		// Healing lowers the damage totals, so the logged amount is the negated change. For
		// example, SkillDMG_ToSelf falling from 100 to 70 logs 30.
		if (skill.Region == visitor.TurnRegion)
		{
			// このスキルが盤面と反対側の効果を持つ場合
			int diff = visitor.SkillDMG_ToSelf - beforeToSelf;
			visitor.SetLog(string.Format("{0}により{1}が{2}回復！", skillStr, player, -diff));
		}
		else if (SkillUtils.SkillVerification(skill, SkillVerificationType.HL_A))
		{
			// このスキルの効果が、回復効果と、被ダメ軽減効果(ガードのような)のスキル
			visitor.SetLog(string.Format("{0}により{1}が{2}回復！", skillStr, opponent, visitor.ExHeal_ToOpponent));
		}
		else
		{
			int diff = visitor.SkillDMG_ToOpponent - beforeToOppB;
			visitor.SetLog(string.Format("{0}により{1}が{2}回復！", skillStr, opponent, -diff));
		}
	}
}

class Loggable_Drain : Drain
{
	public Loggable_Drain(string param = null) : base() {}

	public override void Invoke(ISkill skill, ModelVisitor visitor, TurnStateMachine stateMachine, ICalcMethod method)
	{
		var opponent = !visitor.IsPlayersTurn ? "相手" : "プレイヤー";
		var player = !visitor.IsPlayersTurn ? "プレイヤー" : "相手";

		var skillStr = string.Format("{0}({1}) {2}", skill.Name, CommonDefinition.GetName(skill.Type), skill.UqId);
		var beforeToSelf = visitor.SkillDMG_ToSelf;

		base.Invoke(skill, visitor, stateMachine, method);

		// Same sign rule as healing: a drop in SkillDMG_ToSelf from 50 to 40 logs 10 recovered.
		int diff = visitor.SkillDMG_ToSelf - beforeToSelf;
		visitor.SetLog(string.Format("{0}により{1}のHPを吸い取り{2}が{3}回復！", skillStr, player, opponent, -diff));
	}
}

class Loggable_Protection : Protection
{
	public Loggable_Protection(string param = null) : base() {}

	public override void Invoke(ISkill skill, ModelVisitor visitor, TurnStateMachine stateMachine, ICalcMethod method)
	{
		var skillStr = string.Format("{0}({1}) {2}", skill.Name, CommonDefinition.GetName(skill.Type), skill.UqId);
		var beforeATK = visitor.ATK;
		var beforeProtectionToOpp = visitor.Protection_ToOpponent;

		base.Invoke(skill, visitor, stateMachine, method);

		// Skill ids containing PR_S2 report the drop in ATK, for example 200 to 150 logs 50. All
		// others report the rise in Protection_ToOpponent.
		if (skill.Id.Contains("PR_S2"))
		{
			int diff = visitor.ATK - beforeATK;
			visitor.SetLog(string.Format("{0}により通常攻撃ダメージが{1}カット！", skillStr, -diff));
		}
		else
		{
			int diff = visitor.Protection_ToOpponent - beforeProtectionToOpp;
			visitor.SetLog(string.Format("{0}によりスキルダメージが{1}カット！", skillStr, diff));
		}
	}
}

class Loggable_Counter : Counter
{
	public Loggable_Counter(string param = null) : base() {}

	public override void Invoke(ISkill skill, ModelVisitor visitor, TurnStateMachine stateMachine, ICalcMethod method)
	{
		var opponent = !visitor.IsPlayersTurn ? "相手" : "プレイヤー";

		var skillStr = string.Format("{0}({1}) {2}", skill.Name, CommonDefinition.GetName(skill.Type), skill.UqId);
		var beforeToSelf = visitor.SkillDMG_ToSelf;

		base.Invoke(skill, visitor, stateMachine, method);

		// Counter damage is the rise in SkillDMG_ToSelf, logged without negation.
		int diff = visitor.SkillDMG_ToSelf - beforeToSelf;
		visitor.SetLog(string.Format("{0}により{1}が{2}カウンターダメージ！", skillStr, opponent, diff));
	}
}
