/*
 * Holds the decks of one deck type, built from server JSON, and answers which of them can be
 * played. The constructor picks the parse path by type. Normal and cup lists read
 * "last_use_deck_no" and a "list" array, and each deck resolves its cards against the shared card
 * box. A trial list treats the node itself as the array and builds its decks without a card box.
 * Every parsed deck is given the list's single TypeInfo, and deck numbers seen from outside are
 * 1-based, mapping to mDecks index deckNo - 1.
 */
namespace BraleZo.ReversiD.Main.Models
{
    using System.Collections;
    using SimpleJSON;
    using System.Collections.Generic;
    using BraleZo.ReversiD.Common;
    using BraleZo.ReversiD.Models;
    using BraleZo.ReversiD.Main.Helpers;

    public class ImmutableCardDeckListModel : AppModel, IEnumerable
    {
        /// <summary>
        /// Decks are kept in parse order; subclasses add to this list or replace its entries
        /// directly.
        /// </summary>
        protected List<ImmutableCardDeckModel> mDecks;

        public ImmutableCardDeckListModel()
        {
            mDecks = new List<ImmutableCardDeckModel>();
        }

        public ImmutableCardDeckListModel(DeckType deckType, JSONNode node, ImmutableCardBoxModel cardBox) : this()
        {
            Type = deckType;
            CardBox = cardBox;
            if (Type == DeckType.TRIAL_DECK)
            {
                ParseTrial(node);
            }
            else
            {
                Parse(node);
            }
        }

        public DeckType Type { get; protected set; }

        public bool IsNormal
        {
            get{ return (Type == DeckType.NORMAL); }
        }

        public bool IsCup
        {
            get{ return (Type == DeckType.CUP); }
        }

        public bool IsTrial
        {
            get{ return (Type == DeckType.TRIAL_DECK); }
        }

        public DeckTypeInfoModel TypeInfo { get; protected set; }

        public int LastUseDeckNo { get; protected set; }
        public int DeckCount
        { get { return mDecks.Count; } }

        public int CardCount
        { get { return CardBox.Count; } }

        public ImmutableCardBoxModel CardBox { get; protected set; }

        public ImmutableCardDeckModel this[int index]
        { get { return mDecks[index]; } }

        /// <summary>
        /// Walks the decks in list order and returns the first whose Usable() is true, or null when
        /// none qualifies; ExistUsableDeck is built on this.
        /// </summary>
        public ImmutableCardDeckModel GetFirstUsableDeck()
        {
            foreach (ImmutableCardDeckModel d in this)
            {
                if (d.Usable())
                {
                    return d;
                }
            }
            
            return null;
        }

        public bool ExistUsableDeck()
        {
            return (GetFirstUsableDeck() != null);
        }

        public CardSpecialInfo GetCardSpecialInfo(ImmutableCardModel card)
        {
            return TypeInfo.GetCardSpecialInfo(card);
        }

        /// <summary>
        /// deckNo is 1-based: with 3 decks, 1 maps to mDecks[0] and 3 to mDecks[2], while 0,
        /// negatives and 4 return false without indexing.
        /// </summary>
        public bool IsUsableDeckNo(int deckNo)
        {
            if (deckNo <= 0 || DeckCount < deckNo)
            {
                return false;
            }
            var d = mDecks[deckNo - 1];
            return d.Usable();
        }

        /// <summary>
        /// Out-of-range numbers also return false, so false does not mean the deck holds cards.
        /// </summary>
        public bool IsEmptyDeckNo(int deckNo)
        {
            if (deckNo <= 0 || DeckCount < deckNo)
            {
                return false;
            }
            var d = mDecks[deckNo - 1];
            return d.IsEmpty();
        }

        public MutableCardBoxModel CopyCardBoxByFilter(CardFilter filter)
        {
            return CardBoxFilterHelper.Filter(this, filter);
        }

        public IEnumerator GetEnumerator()
        {
            return new BraleZo.ReversiD.Models.ListEnumerator<ImmutableCardDeckModel>(mDecks);
        }

        /// <summary>
        /// Returns a <see cref="System.String"/> that represents the current <see cref="BraleZo.ReversiD.Main.Models.ImmutableCardDeckListModel"/>.
        /// </summary>
        /// <returns>A <see cref="System.String"/> that represents the current <see cref="BraleZo.ReversiD.Main.Models.ImmutableCardDeckListModel"/>.</returns>
        public override string ToString()
        {
            return string.Format("[ImmutableCardDeckListModel: LastUseDeckNo={0}, NumOfDecks={1}]", LastUseDeckNo, DeckCount);
        }

        /// <summary>
        /// The mutable list overrides this, so the same Parse yields mutable decks.
        /// </summary>
        protected virtual ImmutableCardDeckModel CreateDeck(JSONNode node, ImmutableCardBoxModel cardBox)
        {
            return new ImmutableCardDeckModel(Type, node, cardBox);
        }

        private void Parse(JSONNode node)
        {
            if (node == null)
            {
                UnityEngine.Debug.LogWarning("node is null");
                return;
            }

            TypeInfo = new DeckTypeInfoModel(Type, node);
            // Defaults to deck 1 when the key is absent.
            LastUseDeckNo = ParseJSONValue(node, "last_use_deck_no", 1);
            if(!ValidateJSONValue(node, "list"))
            {
                UnityEngine.Debug.LogError("node[\"list\"] is null");
                return;
            }
            var dJsons = node["list"].AsArray;
            foreach (JSONNode d in dJsons)
            {
                var deck = CreateDeck(d, CardBox);
                // Assigned after creation so that every deck shares the list's one TypeInfo.
                deck.TypeInfo = TypeInfo;
                mDecks.Add(deck);
            }
        }

        /// DeckNo is null
        private void ParseTrial(JSONNode node)
        {
            // Trial decks arrive as a bare array and get a null card box because each entry embeds
            // its own card data.
            TypeInfo = new DeckTypeInfoModel(Type, node);
            var dJsons = node.AsArray;
            foreach (JSONNode d in dJsons)
            {
                var deck = CreateDeck(d, null);
                deck.TypeInfo = TypeInfo;
                mDecks.Add(deck);
            }
        }
    }
}
