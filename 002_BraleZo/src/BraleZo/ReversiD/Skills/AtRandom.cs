/*
 * Holds one integer skill parameter, taken from a JSON skill definition or restored by Json.NET.
 * Equality and hashing use only that integer, and the generic Value returns the default of the
 * requested type.
 */
using Newtonsoft.Json;
using SimpleJSON;
using BraleZo.ReversiD.Battles.Models;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Utils;

namespace BraleZo.ReversiD.Skills {
	public class AtRandom : AbstractCalcMethod {
		[JsonProperty]
		private readonly int _value;

		public AtRandom (JSONNode param) {
			// The cast truncates the resolved float toward zero, so 2.7 becomes 2.
			_value = (int)BattleUtils.ResolveParam_ForCalcMethod (param ["param"]);
		}
		[JsonConstructor]
		public AtRandom (int value) {
			_value = value;
		}
		public override T Value<T>() {
			return default(T);
		}

		public override int GetHashCode () {
			return _value.GetHashCode();
		}

		public override bool Equals(object obj) {
			AtRandom x = obj as AtRandom;
			if (x == null)
				return false;
			return x._value == _value;
		}
	}
}
