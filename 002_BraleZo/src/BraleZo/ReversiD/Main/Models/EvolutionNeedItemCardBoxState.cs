/*
 * Card box state that lists candidate material cards for one target card and one evolution need
 * item.
 */
namespace BraleZo.ReversiD.Main.Models {
	using System.Collections.Generic;
	using BraleZo.ReversiD.Models;

	public class EvolutionNeedItemCardBoxState : AbstractCardBoxState {
		public EvolutionNeedItemCardBoxState(ImmutableCardModel targetCard, ImmutableEvolutionNeedItemModel targetNeedItem) {
			this.TargetCard = targetCard;
			this.TargetNeedItem = targetNeedItem;
		}

		public ImmutableCardModel TargetCard {
			get;
			private set;
		}

		public ImmutableEvolutionNeedItemModel TargetNeedItem {
			get;
			private set;
		}

		protected override List<ImmutableCardModel> GetDisplayableCardList(List<ImmutableCardModel> cards) {
			List<ImmutableCardModel> result = new List<ImmutableCardModel>();
			foreach (ImmutableCardModel card in cards) {
				// The target card itself is skipped by UqId, so it is never offered as its own
				// material. TargetCard and TargetNeedItem must not be null when this runs.
				if (card.UqId == this.TargetCard.UqId) {
					continue;
				}

				if (!this.TargetNeedItem.ValidateMaterialCard(card)) {
					continue;
				}

				result.Add(card);
			}
			return result;
		}
	}
}
