/*
 * Builds skills from definitions by turning condition, effect and calculation-method names into
 * types by reflection and constructing them with the definition's JSON parameters. Create rejects
 * a null definition, builds the skill through CreateSkill, then lets RecordableSkill convert the
 * result. CreateSkill returns the shared null skill for null-skill or level-zero definitions.
 * Otherwise it builds the start condition, condition, effect and method in that order, rethrowing
 * any failure with the skill id and the offending name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SimpleJSON;
using UnityEngine;

using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Battles.Models;
using BraleZo.ReversiD.Skills.Effects;
using BraleZo.ReversiD.Utils;

namespace BraleZo.ReversiD.Skills {
	
	public static partial class SkillFactory
	{
		/// <summary>
		/// Created on the first request and then returned to every caller, so all empty skills
		/// share one object.
		/// </summary>
		private static NullSkill nullSkill;
		
		public static Skill CreateNullSkill ()
		{
			if (nullSkill == null) {
				nullSkill = new NullSkill ();
			}
			
			return nullSkill;
		}
		
		public static ISkill Create (ISkillDef def)
		{
			if (def == null) {
				throw new Exception ("attempt to create Skill but def is null.");
			}
			
			ISkill skill = CreateSkill (def);			

			//演出付きSkillに変換（演出可能なSkillでかつ演出依頼のある場合）
			skill = RecordableSkill.GetRecordableSkill(skill);
			return skill;
		}
		
		public static ISkill CreateSkill (ISkillDef def)
		{
			Skill skill = CreateNullSkill ();
			
			if (def is NullSkillDef) {
				return skill;
			}
			
			if (def.Level == 0) {
				Debug.LogWarning (string.Format ("there's a skill deff {0} but skill level is zero.", def.Name));
				return skill;
			}
			
			// create conditions.
			ISkillCondition condStart;
			try {
				condStart = ConditionStart (def.Condition_Start, def.Param);
			} catch (Exception e) {
				throw new Exception (string.Format ("the condition_start of 【{0}/{1}】 can't instantiate. since {2}", def.Id, def.Condition_Start, e));
			}

			ISkillCondition cond;
			try {
				cond = Condition (def.Condition, def.Param);
			} catch (Exception e) {
				throw new Exception (string.Format ("the condition of 【{0}/{1}】 can't instantiate. since {2}", def.Id, def.Condition, e));
			}

			// create effect.
			ISkillEffect effect;
			try {
				effect = Effect (def);
				effect.SkillUqId = def.UqId;
				
				// A clocked definition whose clock type is not CONTENT gets a Clock effect built
				// from the definition in place of the effect just made.
				var clocked = def as IClockSkillDef;
				if( null != clocked && clocked.ClockType != ClockType.CONTENT ){
					effect = new Clock(def, clocked.ClockType, clocked.ParamStr);
				}
			} catch (Exception e) {
				throw new Exception (string.Format ("the effect of 【{0}/{1}】 can't instantiate. since {2}", def.Id, def.Effect, e));
			}
			
			// create calc method.
			ICalcMethod method;
			try {
				method = Method (def);
			} catch (Exception e) {
				throw new Exception (string.Format ("the method of 【{0}/{1}】 can't instantiate. since {2}", def.Id, def.Method, e));
			}
			
			// Without a start condition, the main condition is used for both roles.
			skill = new Skill (def, condStart ?? cond, cond, effect, method);
			
			return skill;
		}

		private static T SkillElement<T>(string className, string package, params object[] p)
		{
			// The type name is the fixed namespace, then the package prefix, then the class name.
			// For example, "Effects." plus "Foo" gives
			// "BraleZo.ReversiD.Skills.Effects.Foo".
			var fullname = "BraleZo.ReversiD.Skills." + package + className;
			// Type.GetType returns null when a namespace-qualified name is not found, so
			// GetConstructors then throws and the caller's catch reports the name.
			var type = Type.GetType(fullname);
			var cons = type.GetConstructors ();
			var existsParametarizedConstructor = cons.Any (cinfo => cinfo.GetParameters ().Length > 0);
			// If any constructor takes parameters, the arguments are passed and must match one of
			// them; otherwise the parameterless constructor is used and the arguments are ignored.
			return existsParametarizedConstructor ? (T)Activator.CreateInstance(type, p) : (T)Activator.CreateInstance(type);
		}

		private static string TrimExtendMeta(string param, string className)
		{
			// Removes every "@" plus class name marker; for example, "3@Foo" with class Foo
			// becomes "3".
			return param.Replace (string.Format ("@{0}", className), string.Empty);
		}

		private static JSONNode ConvertExtendParameter(JSONNode param, string className)
		{
			// Nodes without "param" or "var" keys are passed through untouched; other nodes are
			// reparsed from their text after the marker is removed.
			if(param == null || (param["param"] == null && param["var"] == null))
			{
				return param;
			}
			return JSON.Parse(TrimExtendMeta (param.ToString (), className));
		}

		static ISkillEffect Effect (ISkillDef def)
		{
			// create effect.
			var className = def.Effect;
			var param = def.Param;
			
			// Names joined with '&' are built one at a time and wrapped in a CompositeEffect. The
			// marker removed is each single effect name.
			if (className.Contains ('&')) {
				return new CompositeEffect (def, className.Split ('&').Select (effectStr => SkillElement<ISkillEffect>(effectStr, "Effects.", (param != null) ? TrimExtendMeta(param.ToString (), effectStr) : string.Empty)).ToArray ());
			}
			
			// Effects receive the parameter as text, while conditions receive a JSON node.
			return SkillElement<ISkillEffect > (className, "Effects.", (param != null) ? TrimExtendMeta (param.ToString (), className) : string.Empty);
		}
		
		private static Dictionary<string, JSONNode> ParseMultipleCalcMethods(string s, char delimiter, ISkillDef def)
		{
			var methodsStr = s.Split (delimiter);
			// Every name maps to the same parameter node, and a repeated name makes ToDictionary
			// throw.
			var calcMethods = methodsStr.ToDictionary (m => m, m => def.Param);
			return calcMethods;
		}
		
		static ISkillCondition ConditionStart (string conds, JSONNode param)
		{
			return string.IsNullOrEmpty (conds) ? null : Condition (conds, param);
		}
		
		static ISkillCondition Condition (string conds, JSONNode param)
		{
			if (string.IsNullOrEmpty (conds)) {
				return new DefaultCondition ();
			}
			
			// '#' is checked first and yields no condition; '&' is tested before '|', so "A&B|C"
			// splits into "A" and "B|C", and "B|C" is then used as a single class name.
			if (conds.Contains ('#')) {
				return null;
			} else if (conds.Contains ("&")) {
				return new AndCondGroup (conds.Split ('&').Select (condStr => SkillElement<ISkillCondition>(condStr, string.Empty, ConvertExtendParameter(param, condStr))).ToArray ());
			} else if (conds.Contains ("|")) {
				return new OrCondGroup (conds.Split ('|').Select (condStr => SkillElement<ISkillCondition>(condStr, string.Empty, ConvertExtendParameter(param, condStr))).ToArray ());
			} else {
				return SkillElement<ISkillCondition > (conds, string.Empty, ConvertExtendParameter(param, conds));
			}
		}
	}
}
