/*
 * Adds up the turn values of all child calculation methods, in list order.
 */
using Newtonsoft.Json;
using System.Linq;
using BraleZo.ReversiD.Battles.Models;
using System.Collections.Generic;

namespace BraleZo.ReversiD.Skills {
	public class PlusCalcMethodGroup : CalcMethodGroup {
		public PlusCalcMethodGroup(params ICalcMethod[] calcMethods) : base(calcMethods) {

		}


		[JsonConstructor]
		public PlusCalcMethodGroup(List<ICalcMethod> methods, int hash)
		: base(methods, hash)
		{

		}

		public override float Value(ModelVisitor turnModel) {
			// There is no seed, so an empty list throws. For example, children giving 10, 5 and 2
			// yield 17.
			return Methods.Select(m => m.Value(turnModel)).Aggregate((float a, float b) => a + b);
		}
	}
}
