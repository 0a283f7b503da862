/*
 * A card collection that can be edited and re-sorted in place, extending the read-only box.
 * Setting SortOrder stores the order and sorts at once, and ChangeCardAtIndex resorts after every
 * replacement. Adding, swapping, reversing and the deck display sort do not trigger that sort.
 * Removal and replacement find cards by uqid and do nothing when the uqid is absent.
 */
namespace BraleZo.ReversiD.Main.Models
{
    using System.Linq;
    using SimpleJSON;
    using BraleZo.ReversiD.Models;
    using System.Collections.Generic;
    using BraleZo.ReversiD.Main.Helpers;

    public class MutableCardBoxModel : ImmutableCardBoxModel
    {
        public MutableCardBoxModel() : base()
        {
            SortOrder = CardSort.LEVEL;
        }

        public MutableCardBoxModel(JSONNode node) : base(node)
        {
            // Reassigning mSort through the setter sorts the cards that the base constructor
            // parsed.
            SortOrder = mSort;
        }

        public MutableCardBoxModel(ImmutableCardBoxModel other)
        {
            // Copies the card references into a new list and takes the sort order without
            // re-sorting.
            mCards = new List<ImmutableCardModel>();
            foreach (ImmutableCardModel c in other)
            {
                mCards.Add(c);
            }

            mSort = other.SortOrder;
        }


        public new CardSort SortOrder
        {
            get { return mSort; }
            set
            {
                mSort = value;
                Sort();
            }
        }

        public void Resort()
        {
            Sort();
        }

        public void SortForDeckDisplay(DeckCardSortType sort = DeckCardSortType.RARITY)
        {
            mCards = CardBoxSortHelper.SortForDeck(mCards, sort);
        }


        public void ClearAll()
        {
            mCards = new List<ImmutableCardModel>();
        }

        public void AddCard(ImmutableCardModel card, bool requireCheckContains = true)
        {
            if (requireCheckContains)
            {
                // The duplicate check uses List.Contains; a null card, or a call with
                // requireCheckContains false, is always appended.
                if (card != null && mCards.Contains(card))
                {
                    return;
                }
            }

            mCards.Add(card);
        }

        public void Reverse()
        {
            mCards.Reverse();
        }

        public void Swap(int index_1, int index_2)
        {
            // A negative index makes this a no-op.
            if (index_1 >= 0 && index_2 >= 0)
            {
                var o1 = this[index_1];
                var o2 = this[index_2];
                mCards[index_1] = o2;
                mCards[index_2] = o1;
            }
        }

        public void RemoveCardsByUqId(List<ImmutableCardModel> cards)
        {
            foreach (var card in cards)
            {
                RemoveCardByUqId(card.UqId);
            }
        }

        public void RemoveCardByUqId(string uqId)
        {
            var index = SearchIndexByUqId(uqId);
            if (index < 0) {
                return;
            }
            var card = this[index];
            mCards.Remove(card);
        }

        public void ChangeCardAtIndex(int index, ImmutableCardModel after)
        {
            mCards[index] = after;
            // After the resort, the new card may sit at a different position than the one it
            // replaced.
            Resort();
        }

        public void ChangeCard(ImmutableCardModel before, ImmutableCardModel after)
        {
            var beforeIndex = SearchIndexByUqId(before.UqId);
            if (beforeIndex < 0) {
                return;
            }

            ChangeCardAtIndex(beforeIndex, after);
        }

        protected override void ParseCards(JSONNode node)
        {
            if (node != null)
            {
                var jsonCards = node.AsArray;
                foreach (JSONNode card in jsonCards)
                {
                    // Each JSON entry becomes a MutableCardModel; a null node leaves the box
                    // empty.
                    var cardModel = MutableCardModel.InitializeWithJSON(card);
                    mCards.Add(cardModel);
                }
            }
        }
    }
}
