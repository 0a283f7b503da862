/*
 * Holds its children by position through an indexer so that callers can read each child on its
 * own. The throwing base Value overloads stay in place.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace BraleZo.ReversiD.Skills {
	public class IndependentCalcMethodGroup : CalcMethodGroup {
		public ICalcMethod this[int index] {
			get { return Methods[index]; }
		}
		public IndependentCalcMethodGroup(params ICalcMethod[] calcMethods) : base(calcMethods) {

		}


		[JsonConstructor]
		public IndependentCalcMethodGroup(List<ICalcMethod> methods, int hash)
		: base(methods, hash)
		{

		}
	}
}
