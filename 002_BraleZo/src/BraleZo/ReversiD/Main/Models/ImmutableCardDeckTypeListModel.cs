/*
 * The root of the player's deck data, parsing one JSON response into a shared card box and
 * per-type deck lists. The normal list is always created from "deck" and stored in mDeckDics under
 * DeckType.NORMAL.ToString(). Cup decks are added only when "cup_deck" is present, and trial decks
 * go into TrialDeckList with no card box. Normal and cup decks resolve their card uqids against
 * CardBox, so the box is built before any list.
 */
namespace BraleZo.ReversiD.Main.Models
{
    using System.Linq;
    using SimpleJSON;
    using BraleZo.ReversiD.Common;
    using System.Collections.Generic;
    using BraleZo.ReversiD.Models;

    public class ImmutableCardDeckTypeListModel : AppModel
    {
        /// 通常デッキリストを初期化できないと不整合が発生するので必須のパラメータとしている
        public ImmutableCardDeckTypeListModel(JSONNode node)
        {
            mDeckDics = new Dictionary<string, ImmutableCardDeckListModel>();
            Parse(node);
        }

        /// <summary>
        /// Keyed by the DeckType name string; trial decks are kept out of it.
        /// </summary>
        protected Dictionary<string, ImmutableCardDeckListModel> mDeckDics;

        public int CardCount
        { get { return CardBox.Count; } }

        public ImmutableCardBoxModel CardBox { get; private set; }

        public DeckTypeInfoModel NormalDeckTypeInfo
        {
            // Relies on Parse always storing the normal list.
            get { return mDeckDics[DeckType.NORMAL.ToString()].TypeInfo; }
        }

        public List<ImmutableCardModel> GetAllLeaderCards()
        {
            List<ImmutableCardModel> results = new List<ImmutableCardModel>();
            // Covers only normal and cup decks, since TrialDeckList is not in mDeckDics; a deck
            // without a leader adds nothing.
            foreach (var deckList in mDeckDics.Values)
            {
                foreach (ImmutableCardDeckModel deck in deckList)
                {
                    var card = deck.GetLeaderCard();
                    if (card != null)
                    {
                        results.Add(card);
                    }
                }
            }

            return results;
        }

        public bool IsUsingLeaderCard(ImmutableCardModel card)
        {
            var leaderCards = GetAllLeaderCards();
            // Matches by UqId, so a card counts as in use if it leads any normal or cup deck.
            return leaderCards.Any(item => card.UqId == item.UqId);
        }

        public ImmutableCardDeckListModel TrialDeckList { get; private set; }

        protected virtual ImmutableCardBoxModel CreateCardBox(JSONNode node)
        {
            return new ImmutableCardBoxModel(node);
        }

        protected virtual ImmutableCardDeckListModel CreateDeckList(DeckType deckType, JSONNode node, ImmutableCardBoxModel cardBox)
        {
            return new ImmutableCardDeckListModel(deckType, node, cardBox);
        }

        protected void Parse(JSONNode node)
        {
            if(!ValidateJSONValue(node, "card_box"))
            {
                UnityEngine.Debug.LogError("Card_box key of json is invalid.");
            }
            // Built from the whole node, not from node["card_box"]; the key check above only logs.
            CardBox = CreateCardBox(node);
            mDeckDics[DeckType.NORMAL.ToString()] = CreateDeckList(DeckType.NORMAL, node["deck"], CardBox);

            if (ValidateJSONValue(node, "cup_deck"))
            {
                mDeckDics[DeckType.CUP.ToString()] = CreateDeckList(DeckType.CUP, node["cup_deck"], CardBox);
            }

            if (ValidateJSONValue(node, "trial_deck"))
            {
                TrialDeckList = CreateDeckList(DeckType.TRIAL_DECK, node["trial_deck"], null);
            }
        }
    }
}
