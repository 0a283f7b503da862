/*
 * Card box state that shows only the cards CardBoxMultiFilterHelper.FilterByReinforce returns,
 * before the base class applies sorting or filter info.
 */
namespace BraleZo.ReversiD.Main.Models {
	using System.Collections.Generic;
	using BraleZo.ReversiD.Main.Helpers;
	using BraleZo.ReversiD.Models;

	public class CardBoxReinforceState : AbstractCardBoxState {
		public CardBoxReinforceState() {
		}

		protected override List<ImmutableCardModel> GetDisplayableCardList(List<ImmutableCardModel> cards) {
			return CardBoxMultiFilterHelper.FilterByReinforce(cards);
		}
	}
}
