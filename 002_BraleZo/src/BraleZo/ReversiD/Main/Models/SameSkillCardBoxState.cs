/*
 * Card box state that shows the cards matched by a skill filter built around one target card.
 */
namespace BraleZo.ReversiD.Main.Models {
	using System.Collections.Generic;
	using BraleZo.ReversiD.Models;

	public class SameSkillCardBoxState : AbstractCardBoxState {
		public SameSkillCardBoxState(ImmutableCardModel targetCard) {
			this.TargetCard = targetCard;
		}

		public ImmutableCardModel TargetCard {
			get;
			private set;
		}

		protected override List<ImmutableCardModel> GetDisplayableCardList(List<ImmutableCardModel> cards) {
			// A new filter is built on every call, and CheckAll runs on it before Filter.
			CardFilterInfoSkill cardFilterInfo = new CardFilterInfoSkill(null, this.TargetCard);
			cardFilterInfo.CheckAll();

			return cardFilterInfo.Filter(cards);
		}
	}
}
