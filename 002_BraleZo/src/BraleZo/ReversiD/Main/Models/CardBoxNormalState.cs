/*
 * Card box state that shows only the cards CardBoxMultiFilterHelper.FilterByExcludeReinforce
 * returns, before the base class sorts or filters them.
 */
namespace BraleZo.ReversiD.Main.Models {
	using System.Collections.Generic;
	using BraleZo.ReversiD.Main.Helpers;
	using BraleZo.ReversiD.Models;

	public class CardBoxNormalState : AbstractCardBoxState {
		public CardBoxNormalState() {
		}

		protected override List<ImmutableCardModel> GetDisplayableCardList(List<ImmutableCardModel> cards) {
			return CardBoxMultiFilterHelper.FilterByExcludeReinforce(cards);
		}
	}
}
