/*
 * Picks the card with the lowest or highest buffed ATK from a collection. Buffed ATK is the card's
 * ATK times its back-stage buff total, rounded to an int.
 */
using Newtonsoft.Json;
using System.Linq;
using UnityEngine;
using SimpleJSON;
using BraleZo.ReversiD.Battles.Models;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Utils;
using System.Collections.Generic;

namespace BraleZo.ReversiD.Skills {
	public class ChooseByATK : AbstractCalcMethod {
		[JsonProperty]
		private readonly string minOrMax;

		public ChooseByATK (JSONNode param) {
			minOrMax = (string)param ["var"] ["enum"];
		}

		[JsonConstructor]
		public ChooseByATK (string minOrMax) {
			this.minOrMax = minOrMax;
		}

		public override ICard Value(ModelVisitor turnModel, IEnumerable<ICard> collection) {
			// Any setting other than "max" selects the minimum. An empty collection makes Min or
			// Max throw.
			int atk = minOrMax != "max" ? Mathf.RoundToInt(collection.Min (c => c.ATK * turnModel.GetBackStageBuffTotal(c.UqId))) : Mathf.RoundToInt(collection.Max (c => c.ATK * turnModel.GetBackStageBuffTotal(c.UqId)));
			// Ties go to the first matching card in collection order. For example, 100 × 1.2 = 120
			// and 90 × 1.5 = 135, so "max" picks the second card.
			return collection.FirstOrDefault (card => Mathf.RoundToInt(card.ATK * turnModel.GetBackStageBuffTotal(card.UqId)) == atk);
		}

		public override int GetHashCode () {
			return minOrMax.GetHashCode();
		}

		public override bool Equals(object obj) {
			ChooseByATK x = obj as ChooseByATK;
			if (x == null)
				return false;
			return x.minOrMax == minOrMax;
		}
	}
}
