/*
 * Card box state for helper editing. It keeps the cards outside the reinforce set, and of those
 * only the cards whose Tribe equals the tribe fixed at construction.
 */
namespace BraleZo.ReversiD.Main.Models {
	using System.Collections.Generic;
	using BraleZo.ReversiD.Common;
	using BraleZo.ReversiD.Main.Helpers;
	using BraleZo.ReversiD.Models;

	public class HelperEditCardBoxNormalState : AbstractCardBoxState {
		public HelperEditCardBoxNormalState(Tribe targetTribe) {
			this.CurrentTargetTribe = targetTribe;
		}

		public Tribe CurrentTargetTribe {
			get;
			private set;
		}

		protected override List<ImmutableCardModel> GetDisplayableCardList(List<ImmutableCardModel> cards) {
			// The input order is kept.
			return CardBoxMultiFilterHelper.FilterByExcludeReinforce(cards).FindAll(i => i.Tribe == this.CurrentTargetTribe);
		}
	}
}
