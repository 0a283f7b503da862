/*
 * Defines calculation methods that each multiply one per-turn figure from the ModelVisitor by a
 * multiplier read from JSON. The figures are the flipped-piece count, the protected damage dealt
 * to the opponent, the protected ATK and the protected skill damage. AlwaysOne yields a constant
 * 1. Each class also has a Json.NET constructor that restores the stored multiplier. Apart from
 * BySkillDamaged, the classes compare and hash on the multiplier alone.
 */
using Newtonsoft.Json;
using SimpleJSON;
using UnityEngine;
using BraleZo.ReversiD.Battles.Models;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Utils;

namespace BraleZo.ReversiD.Skills {
	public class ByFlip : AbstractCalcMethod {
		[JsonProperty]
		private readonly float _value;

		public ByFlip (JSONNode param) {
			_value = BattleUtils.ResolveParam_ForCalcMethod (param ["param"]);
		}
		[JsonConstructor]
		public ByFlip (float value) {
			_value = value;
		}
		public override float Value (ModelVisitor turnModel) {
			// One unit per flipped piece: 3 flips with _value 0.2 give 0.6.
			return turnModel.FLines.Flips.Count * _value;
		}

		public override int GetHashCode () {
			return _value.GetHashCode ();
		}

		public override bool Equals (object obj) {
			ByFlip x = obj as ByFlip;
			return x != null && x._value.IsEqualsFloat (_value);
		}
	}

	public class ByTotalDamaged : AbstractCalcMethod {
		[JsonProperty]
		private readonly float _value;

		public ByTotalDamaged (JSONNode param) {
			_value = BattleUtils.ResolveParam_ForCalcMethod (param ["param"]);
		}
		[JsonConstructor]
		public ByTotalDamaged (float value) {
			_value = value;
		}
		/// <summary>
		/// The parameterless overload returns the raw multiplier, with no turn figure applied.
		/// </summary>
		public override float Value() {
			return _value;
		}

		public override float Value(ModelVisitor turnModel) {
			// For example, 500 protected damage with _value 0.1 gives 50.
			return turnModel.TotalDMG_ToOpponent_WithProtection * _value;
		}

		public override int GetHashCode () {
			return _value.GetHashCode();
		}

		public override bool Equals(object obj) {
			ByTotalDamaged x = obj as ByTotalDamaged;
			return x != null && x._value.IsEqualsFloat(_value);
		}
	}

	public class ByProtectedDamaged : AbstractCalcMethod {
		[JsonProperty]
		private readonly float _value;

		public ByProtectedDamaged (JSONNode param) {
			_value = BattleUtils.ResolveParam_ForCalcMethod (param ["param"]);
		}
		[JsonConstructor]
		public ByProtectedDamaged (float value) {
			_value = value;
		}
		public override float Value (ModelVisitor turnModel) {
			return turnModel.TotalDMG_ToOpponent_WithProtection * _value;
		}

		public override int GetHashCode () {
			return _value.GetHashCode();
		}

		public override bool Equals(object obj) {
			ByProtectedDamaged x = obj as ByProtectedDamaged;
			return x != null && x._value.IsEqualsFloat(_value);
		}
	}

	public class ByPhysicalDamaged : AbstractCalcMethod {
		[JsonProperty]
		private readonly float _value;

		public ByPhysicalDamaged (JSONNode param) {
			_value = BattleUtils.ResolveParam_ForCalcMethod (param ["param"]);
		}
		[JsonConstructor]
		public ByPhysicalDamaged (float value) {
			_value = value;
		}
		public override float Value() {
			return _value;
		}

		public override float Value(ModelVisitor turnModel) {
			// Uses the protected ATK figure rather than a damage total: ATK_WithProtection 300
			// with _value 0.5 gives 150.
			return turnModel.ATK_WithProtection * _value;
		}

		public override int GetHashCode () {
			return _value.GetHashCode();
		}

		public override bool Equals(object obj) {
			ByPhysicalDamaged x = obj as ByPhysicalDamaged;
			return x != null && x._value.IsEqualsFloat(_value);
		}
	}

	public class BySkillDamaged : AbstractCalcMethod {
		[JsonProperty]
		private readonly float _value;

		public BySkillDamaged (JSONNode param) {
			// The "per" entry defaults to 100 when it is absent and goes through
			// ResolveParamPercent before it is stored.
			_value = BattleUtils.ResolveParamPercent (SkillParamParser.Parse<float>("per",param,100f));
		}
		[JsonConstructor]
		public BySkillDamaged (float value) {
			_value = value;
		}
		public override float Value() {
			return _value;
		}

		/// <summary>
		/// Multiplies the protected skill damage of the turn by the resolved percentage.
		/// </summary>
		public override float Value (ModelVisitor turnModel) {
			return turnModel.SkillDMG_WithProtection * _value;
		}
	}

	public class AlwaysOne : AbstractCalcMethod {
		public AlwaysOne () {}
		public override float Value (ModelVisitor turnModel) { return 1; }

		/// <summary>
		/// Every AlwaysOne instance hashes to 1, so any two instances land in the same hash bucket.
		/// </summary>
		public override int GetHashCode () { return 1; }

		public override bool Equals(object obj) {
			AlwaysOne x = obj as AlwaysOne;
			if (x == null)
				return false;
			return x.Value () == Value ();
		}

	}


}
