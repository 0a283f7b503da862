/*
 * Card box state for helper editing that keeps only the cards FilterByReinforce returns whose
 * Tribe equals the tribe given at construction.
 */
namespace BraleZo.ReversiD.Main.Models {
	using System.Collections.Generic;
	using BraleZo.ReversiD.Common;
	using BraleZo.ReversiD.Main.Helpers;
	using BraleZo.ReversiD.Models;

	public class HelperEditCardBoxReinforceState : AbstractCardBoxState {
		public HelperEditCardBoxReinforceState(Tribe targetTribe) {
			this.CurrentTargetTribe = targetTribe;
		}

		public Tribe CurrentTargetTribe {
			get;
			private set;
		}

		protected override List<ImmutableCardModel> GetDisplayableCardList(List<ImmutableCardModel> cards) {
			// FindAll returns a new list in the input order.
			return CardBoxMultiFilterHelper.FilterByReinforce(cards).FindAll(i => i.Tribe == this.CurrentTargetTribe);
		}
	}
}
