/*
 * Defines the base for skill effects and two simple effects built on it: a no-op effect typed
 * UNKNOWN and a debugging effect that records each call in the turn model's Debug string. The base
 * supplies five Invoke overloads that do nothing, so a subclass overrides only the shapes its
 * caller uses and every other overload stays silent. Every effect carries an optional raw Param
 * string and a Bonus multiplier that starts at 1. Equality in the base compares Param only, and
 * the two subclasses here add a runtime-type check on top of that.
 */
using System.Collections.Generic;

using BraleZo.ReversiD.Battles.Models;
using BraleZo.ReversiD.Common;

namespace BraleZo.ReversiD.Skills.Effects
{
	public abstract class AbstractSkillEffect : ISkillEffect
	{
		abstract public SkillType Type { get; }

		internal AbstractSkillEffect(string param = null)
		{
			Param = param;
			// Bonus starts at 1 so that an effect whose Bonus is never set leaves the values it
			// applies unscaled.
			Bonus = 1.00f;
		}

		public float Bonus { get; set; }

		public string SkillUqId { get; set; }

		public string Param { get; protected set;}

		/// <summary>
		/// This overload takes a SkillValueContext, and neither subclass here overrides it, so on
		/// them it does nothing.
		/// </summary>
		public virtual void Invoke(ISkill skill, ModelVisitor turnModel, SkillValueContext context, TurnStateMachine stateMachine, ICalcMethod method) { }

		public virtual void Invoke(ModelVisitor turnModel, TurnStateMachine stateMachine, ICalcMethod method) {}

		public virtual void Invoke(ISkill skill, ModelVisitor turnModel, TurnStateMachine stateMachine, ICalcMethod method) { }

		public virtual void Invoke(ISkill skill, ModelVisitor turnModel, TurnStateMachine stateMachine, List<ISkill> allSkills, ICalcMethod method) { }
		public virtual void Invoke(ISkill skill, ISkill targetSkill, ModelVisitor turnModel, TurnStateMachine stateMachine, ICalcMethod method) { }

		public override int GetHashCode()
		{
			int result = 17;
			// The hash mixes the numeric Type with the runtime type's full name as 17 * (23 +
			// (int)Type) * (23 + name hash). base.GetType() returns the runtime type, the same as
			// GetType().
			result *= 23 + (int)Type;
			result *= 23 + base.GetType().FullName.GetHashCode();
			return result;
		}

		public override bool Equals(object obj)
		{
			if (obj == null) return false;

			AbstractSkillEffect rp = obj as AbstractSkillEffect;
			// Only Param is compared at this level, so two effects of different classes with the
			// same Param, or with both Params null, count as equal here.
			return rp != null && Param == rp.Param;
		}
    }

    public class NullSkillEffect : AbstractSkillEffect
    {
		public NullSkillEffect() : base(null) { }

		[Newtonsoft.Json.JsonIgnore]
		public override SkillType Type { get { return SkillType.UNKNOWN; } }

		public override int GetHashCode()
		{
			return base.GetHashCode ();
		}

		public override bool Equals(object obj)
		{
			bool result = base.Equals(obj);

			if(result)
			{
				NullSkillEffect casted = obj as NullSkillEffect;

				// Type is the constant UNKNOWN for every NullSkillEffect, so this check amounts to
				// requiring obj to be a NullSkillEffect.
				result &= casted != null && casted.Type == Type;
			}

			return result;
		}
	}

	/// <summary>
	/// For debugging: appends invocation info to ModelVisitor.Debug
	/// </summary>
	public class MockEffect : AbstractSkillEffect
	{
		public MockEffect() : base(null) { }

		[Newtonsoft.Json.JsonIgnore]
		public override SkillType Type { get { return SkillType.MOCK; } }

		public override void Invoke(ModelVisitor turnModel, TurnStateMachine stateMachine, ICalcMethod method)
        {
            var calc = method as MockCalcMethod;
            var nullCalc = method as NullCalcMethod;
            // MockCalcMethod is checked first, then NullCalcMethod. Any other calc method appends
            // a bare "::", and so does a null method, since `as` yields null for it.
            if (calc != null)
            {
                turnModel.Debug += "::" + calc.Value_ForMock();
            }
            else if (nullCalc != null)
            {
                turnModel.Debug += "::invoke mock effect";
            }
            else
            {
                turnModel.Debug += "::";
            }
            return;
        }

        public override void Invoke(ISkill skill, ModelVisitor turnModel, TurnStateMachine stateMachine, ICalcMethod method)
        {
            var calc = method as MockCalcMethod;
            var nullCalc = method as NullCalcMethod;
            if(calc != null)
            {
				turnModel.Debug += "::" + calc.Value_ForMock();
			}
			else if(nullCalc != null)
			{
				turnModel.Debug += "::invoke mock effect";
			}
			else
			{
				turnModel.Debug += "::";
			}
			return;
        }

        public override void Invoke(ISkill skill, ModelVisitor turnModel, TurnStateMachine stateMachine, List<ISkill> allSkills, ICalcMethod method)
        {
			// FetchSkills is tested before the percent methods. Each fetched skill adds its own
			// "::" plus Id segment, so three fetched skills add three segments.
			if (method is FetchSkills)
			{
				method.Value(turnModel, skill, allSkills).ForEach(s => turnModel.Debug += "::" + s.Id);
			}
			else if (method is PercentUp || method is PercentDown)
			{
				turnModel.Debug += "::" + method.Value(turnModel);
			}
			else
			{   
				var calc = method as MockCalcMethod;
				var nullCalc = method as NullCalcMethod;
                if (calc != null)
                {
                    turnModel.Debug += "::" + calc.Value_ForMock();
                }
                else if (nullCalc != null)
                {
                    turnModel.Debug += "::invoke mock effect";
                }
                else
                {
                    turnModel.Debug += "::";
                }
				return;
            }
        }

        public override void Invoke(ISkill skill, ISkill targetSkill, ModelVisitor turnModel, TurnStateMachine stateMachine, ICalcMethod method)
		{
			var calc = method as MockCalcMethod;
			var nullCalc = method as NullCalcMethod;
			if (calc != null)
			{
				turnModel.Debug += "::" + calc.Value_ForMock();
			}
			else if (nullCalc != null)
			{
				turnModel.Debug += "::invoke mock effect";
			}
			else
			{
				turnModel.Debug += "::";
			}
			return;
		}

		public override int GetHashCode()
		{
			return base.GetHashCode ();
		}

		public override bool Equals(object obj)
		{
			bool result = base.Equals(obj);

			if(result)
			{
				MockEffect casted = obj as MockEffect;

				result &= casted != null && casted.Type == Type;
			}

			return result;
		}
	}
}
