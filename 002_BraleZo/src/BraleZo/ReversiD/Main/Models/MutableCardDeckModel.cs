/*
 * Editable card deck that adds leader and card changes on top of the read-only deck, and builds
 * MutableCardModel cards when parsing. The copy constructor copies another deck's metadata and
 * re-adds each of its cards into a new MutableCardBoxModel. Edits go through mCardBox, and the
 * methods that replace or remove a card keep LeaderCardUqId in step.
 */
using System;
using SimpleJSON;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;

namespace BraleZo.ReversiD.Main.Models
{
	public class MutableCardDeckModel : ImmutableCardDeckModel
	{

		#region Constructors

		public MutableCardDeckModel(DeckType deckType, int deckNo, DeckTypeInfoModel typeInfo) : base(deckType, deckNo, typeInfo)
		{
		}

		public MutableCardDeckModel(DeckType deckType, JSONNode node, ImmutableCardBoxModel list) : base(deckType, node, list)
		{
		}

		public MutableCardDeckModel(ImmutableCardDeckModel other) : base(other.Type, other.No, other.TypeInfo)
		{
			LeaderCardUqId = other.LeaderCardUqId;
			OriginalNode = other.OriginalNode;
			TrialDeckId = other.TrialDeckId;
			DeckName = other.DeckName;
			Description = other.Description;
			DescriptionAssetBundleName = other.DescriptionAssetBundleName;

			var cardBox = new MutableCardBoxModel();
			foreach (ImmutableCardModel card in other) {
				cardBox.AddCard(card, true);
			}
			mCardBox = cardBox;
		}
		#endregion

		public static MutableCardDeckModel CreateFirstPlay(JSONArray cards)
		{
			// Starts a NORMAL deck number 1 with no type info. The array must hold at least one
			// card, because the last card parsed becomes the leader.
			var model = new MutableCardDeckModel(Common.DeckType.NORMAL, 1, null);
			var length = cards.Count;
			MutableCardModel card = null;
			for (int i=0; i < length; i++) {
				card = new MutableCardModel(cards[i]);
				model.AddCard(card);
			}
			model.ChangeLeaderCard(card.UqId);
			return model;
		}

		/// <summary>
		/// Makes cards parsed by the base constructor MutableCardModel instances.
		/// </summary>
		protected override ImmutableCardModel CreateCard(JSONNode node)
		{
			return new MutableCardModel(node);
		}

		public MutableCardBoxModel CardBox
		{
			get{
				return mCardBox;
			}
		}

		public void ChangeLeaderCard(string uqId)
		{
			LeaderCardUqId = uqId;
		}

		public void ChangeCardAtIndex(int index, ImmutableCardModel afterCard)
		{
			// If the replaced slot held the leader, leadership passes to the new card before the
			// swap.
			if (this[index] != null && LeaderCardUqId == this[index].UqId) {
				ChangeLeaderCard(afterCard.UqId);
			}
			mCardBox.ChangeCardAtIndex(index, afterCard);
		}

		public void ChangeCard(ImmutableCardModel before, ImmutableCardModel after)
		{
			int index = CardBox.SearchIndexByUqId(before.UqId);
			// A card that is not in the box leaves the deck unchanged.
			if (index < 0) {
				return;
			}
			ChangeCardAtIndex(index, after);
		}

		public void AddCard(ImmutableCardModel card)
		{
			mCardBox.AddCard(card, true);
		}

		public void RemoveCardByUqId(string uqId)
		{
			mCardBox.RemoveCardByUqId(uqId);
			// Removing the leader leaves the deck with no leader.
			if(LeaderCardUqId == uqId)
				LeaderCardUqId = null;
		}

		public void ClearAll()
		{
			LeaderCardUqId = null;
			mCardBox.ClearAll();
		}
	}
}
