/*
 * Multiplies the turn values of all children together. It hashes and compares only against other
 * groups of the same type.
 */
using Newtonsoft.Json;
using System.Linq;
using BraleZo.ReversiD.Battles.Models;
using System.Collections.Generic;

namespace BraleZo.ReversiD.Skills {
	public class MultiCalcMethodGroup : CalcMethodGroup {
		public MultiCalcMethodGroup(params ICalcMethod[] calcMethods) : base(calcMethods) {

		}


		[JsonConstructor]
		public MultiCalcMethodGroup(List<ICalcMethod> methods, int hash)
		: base(methods, hash)
		{

		}

		public override float Value(ModelVisitor turnModel) {
			// Aggregate has no seed, so an empty list throws. For example, children giving 2, 3
			// and 0.5 yield 3.
			return Methods.Select(m => m.Value(turnModel)).Aggregate((float a, float b) => a * b);
		}

		public override int GetHashCode () {
			// The hash is recomputed from the current children on every call instead of using the
			// stored _hash.
			int hash = 17;
			Methods.ForEach(i => hash *= (23 + i.GetHashCode()));
			return hash;
		}

		public override bool Equals(object obj) {
			if (obj == null)
				return false;
			MultiCalcMethodGroup x = obj as MultiCalcMethodGroup;
			return x != null && x.Methods.SequenceEqual (Methods);
		}
	}
}
