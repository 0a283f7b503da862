/*
 * Wraps the card array of a response in a read-only view of ImmutableCardModel objects, with a
 * count, an index and enumeration. Parse runs once from the constructor; a null node or a missing
 * card key leaves the list empty, so Count is 0.
 */
using BraleZo.ReversiD.Models;
using SimpleJSON;
using System.Collections;
using System.Collections.Generic;

namespace BraleZo.ReversiD.Main.Models
{
    public class ImmutableReferenceDetailListModel : AppModel, IEnumerable
    {
        private List<ImmutableCardModel> mCards = new List<ImmutableCardModel>();

        public ImmutableReferenceDetailListModel(JSONNode node)
        {
            Parse(node);
        }

        public int Count
        {
            get
            {
                return mCards.Count;
            }
        }

        public ImmutableCardModel this[int index]
        {
            get
            {
                // Indexes the backing list directly, so an index outside 0..Count−1 throws.
                return mCards[index];
            }
        }

        public IEnumerator GetEnumerator()
        {
            // Enumeration goes through ListEnumerator over the same backing list that Count and
            // the indexer read.
            return new ListEnumerator<ImmutableCardModel>(mCards);
        }

        private void Parse(JSONNode node)
        {
            if (node == null || node["card"] == null)
            {
                return;
            }

            var cards = node["card"].AsArray;
            foreach (JSONNode child in cards)
            {
                mCards.Add(new ImmutableCardModel(child));
            }
        }
    }
}
