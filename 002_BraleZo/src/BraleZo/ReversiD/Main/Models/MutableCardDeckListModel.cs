/*
 * The editable form of the deck list: every card change is applied both to the list's own CardBox
 * and to each deck in it. Decks are created as MutableCardDeckModel through the CreateDeck
 * override, and the casts in RemoveCardByUqId and ChangeCard depend on that.
 * CreateByEvoItemNeedCard builds a filtered copy that holds only cards usable as evolution
 * material.
 */
namespace BraleZo.ReversiD.Main.Models
{
    using SimpleJSON;
    using BraleZo.ReversiD.Common;
    using BraleZo.ReversiD.Models;


    public class MutableCardDeckListModel : ImmutableCardDeckListModel
    {
        public MutableCardDeckListModel() : base()
        {
            // Gives the empty list a box to fill, which CreateByEvoItemNeedCard relies on.
            base.CardBox = new MutableCardBoxModel();
        }

        public MutableCardDeckListModel(DeckType deckType, JSONNode node, MutableCardBoxModel cardBox) : base(deckType, node, cardBox) { }

        /// <summary>
        /// Creates the mutable card deck model by evo item need card.
        /// </summary>
        /// <returns>The by evo item need card.</returns>
        /// <param name="sourceDeckList">Source deck list.</param>
        /// <param name="baseCard">Base card.</param>
        /// <param name="needItem">Need item.</param>
        public static MutableCardDeckListModel CreateByEvoItemNeedCard(MutableCardDeckListModel sourceDeckList, ImmutableCardModel baseCard, ImmutableEvolutionNeedItemModel needItem)
        {
            MutableCardDeckListModel results = new MutableCardDeckListModel();

            results.Type = sourceDeckList.Type;
            results.TypeInfo = sourceDeckList.TypeInfo;
            results.LastUseDeckNo = sourceDeckList.LastUseDeckNo;
            foreach (ImmutableCardModel card in sourceDeckList.CardBox)
            {
                results.CardBox.AddCard(card);
            }

            // Decks are rewrapped as MutableCardDeckModel so the removals below can reach them.
            foreach (ImmutableCardDeckModel deck in sourceDeckList)
            {
                var mutableDeck = new MutableCardDeckModel(deck);
                results.mDecks.Add( mutableDeck );
            }

            // The loop reads the source box while removing from the copy, so the collection being
            // iterated does not change. The base card is dropped, as is every card that
            // ValidateMaterialCard rejects, and each removal also clears the card from every deck.
            foreach (ImmutableCardModel card in sourceDeckList.CardBox)
            {
                if (card.UqId == baseCard.UqId)
                {
                    results.RemoveCardByUqId(card.UqId);
                    continue;
                }

                bool isMaterialCard = needItem.ValidateMaterialCard(card);
                if (!isMaterialCard)
                {
                    results.RemoveCardByUqId(card.UqId);
                }
            }

            return results;
        }

        public new MutableCardBoxModel CardBox
        {
            get { return base.CardBox as MutableCardBoxModel; }
            private set{ CardBox = value; }
        }

        public CardSort SortOrder
        {
            get{ return CardBox.SortOrder; }
            set
            {
                CardBox.SortOrder = value;
                // Each deck's box is resorted too, so the order set here applies everywhere.
                foreach (ImmutableCardDeckModel deck in this)
                {
                    (deck.CardBox as MutableCardBoxModel).SortOrder = value;
                }
            }
        }

        public void SortForDeckDisplay()
        {
            foreach (ImmutableCardDeckModel deck in this)
            {
                (deck.CardBox as MutableCardBoxModel).SortForDeckDisplay();
            }
        }

        public void ChangeCardDeck(MutableCardDeckModel newDeck)
        {
            int i = 0;
            foreach (ImmutableCardDeckModel deck in mDecks)
            {
                // Replaces the deck with the same No in place; when no deck matches, nothing
                // changes.
                if (deck.No == newDeck.No)
                {
                    mDecks[i] = newDeck;
                    newDeck.CardBox.SortForDeckDisplay();
                    break;
                }
                i++;
            }
        }

        /// 空のデッキで返す
        public MutableCardDeckModel RemoveDeck(int deckNo)
        {
            // deckNo is 1-based, so deck 2 replaces mDecks[1].
            var deck = new MutableCardDeckModel(Type, deckNo, TypeInfo);
            mDecks[deckNo - 1] = deck;
            return deck;
        }

        public void ChangeLastUseDeckNo(int deckNo)
        {
            LastUseDeckNo = deckNo;
        }

        public void RemoveCardByUqId(string uqId)
        {
            // The card is removed from the list's box first and then from each deck, so it cannot
            // remain in a deck after leaving the box.
            CardBox.RemoveCardByUqId(uqId);

            foreach (ImmutableCardDeckModel deck in this.mDecks)
            {
                var tmp = deck as MutableCardDeckModel;
                tmp.RemoveCardByUqId(uqId);
            }
        }

        public void ChangeCard(ImmutableCardModel before, ImmutableCardModel after)
        {
            // The box resorts after the replacement, and each deck applies the same change through
            // MutableCardDeckModel.ChangeCard.
            CardBox.ChangeCard(before, after);

            foreach (ImmutableCardDeckModel deck in this.mDecks)
            {
                var tmp = deck as MutableCardDeckModel;
                tmp.ChangeCard(before, after);
            }
        }

        protected override ImmutableCardDeckModel CreateDeck(JSONNode node, ImmutableCardBoxModel cardBox)
        {
            return new MutableCardDeckModel(Type, node, cardBox);
        }
    }
}
