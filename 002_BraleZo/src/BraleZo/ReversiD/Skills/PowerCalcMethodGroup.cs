/*
 * Chains the turn values of the child calculation methods as repeated powers, from left to right.
 */
using Newtonsoft.Json;
using System.Linq;
using BraleZo.ReversiD.Battles.Models;
using UnityEngine;
using System.Collections.Generic;

namespace BraleZo.ReversiD.Skills {
	public class PowerCalcMethodGroup : CalcMethodGroup {
		public PowerCalcMethodGroup(params ICalcMethod[] calcMethods) : base(calcMethods) {

		}


		[JsonConstructor]
		public PowerCalcMethodGroup(List<ICalcMethod> methods, int hash)
		: base(methods, hash)
		{

		}

		public override float Value(ModelVisitor turnModel) {
			// Folds from the left: children giving 2, 3 and 2 yield (2^3)^2 = 64. An empty list
			// throws.
			return Methods.Select(m => m.Value(turnModel)).Aggregate((float a, float b) => Mathf.Pow(a, b));
		}
	}
}
