/*
 * Holds the numbered decks of one deck type, parsed from a JSON node, and lets callers look up,
 * replace, rename or empty them by deck number. The constructor picks trial or regular parsing;
 * both set Info first and then call ParseList, which gives that one Info to each parsed deck. Deck
 * numbers are 1-based, so number n lives at list index n-1. List order also decides which usable
 * deck is found first. Card removal and replacement run across every deck, while the other changes
 * touch one slot.
 */
using System.Collections.Generic;
using System.Linq;
using BraleZo.ReversiD.Common;
using SimpleJSON;
using System;
using BraleZo.ReversiD.Models;

namespace  BraleZo.ReversiD.Main.Models
{
    public class CardDeckListModel : AppModel, System.Collections.IEnumerable, ICardDeckList
    {
        /// <summary>
        /// デッキリスト.
        /// </summary>
        private List<CardDeckModel> mDecks = new List<CardDeckModel>();

        /// <summary> 
        /// 便利関数用.
        /// </summary>
        public CardDeckListModel()
        {
        }

        /// <summary>
        /// Trial decks are parsed without a card box and find their last-used deck by trial id;
        /// every other type goes through Parse with the card box.
        /// </summary>
        public CardDeckListModel(DeckType deckType, JSONNode node, CardBoxModel cardBox) : this()
        {
            this.Type = deckType;

            if (this.Type == DeckType.TRIAL_DECK)
            {
                this.ParseTrial(node);
            }
			else
            {
                this.Parse(node, cardBox);
            }
        }

        public DeckType Type { get; protected set; }

        public bool IsNormal
        {
            get
            {
                return (this.Type == DeckType.NORMAL);
            }
        }

        public bool IsCup
        {
            get
            {
                return (this.Type == DeckType.CUP);
            }
        }

        public bool IsClassMatch
        {
            get
            {
                return this.Type == DeckType.CLASS_MATCH;
            }
        }

        public bool IsTrial
        {
            get
            {
                return (this.Type == DeckType.TRIAL_DECK);
            }
        }

        /// <summary>
        /// カップの場合は、Id＝baid.
        /// </summary>
        public DeckTypeInfoModel Info { get; protected set; }

        /// <summary>
        /// Gets the last use deck no.
        /// </summary>
        public int LastUseDeckNo { get; protected set; }

        /// <summary>
        /// 該当コレクション属性をもつデッキの数.
        /// </summary>
        public int DeckCount
        {
            get
            {
                return this.mDecks.Count;
            }
        }

        /// <summary>
        /// Takes a zero-based index straight into the list, unlike the 1-based deck numbers the
        /// other methods take; an index out of range throws from List.
        /// </summary>
        public CardDeckModel this[int index]
        {
            get
            {
                return this.mDecks[index];
            }
        }

        /// <summary>
        /// 使用可能な、[最も番号が小さい（つまり優先的な）]デッキを取得する.
        /// </summary>
        public CardDeckModel GetFirstUsableDeck()
        {
            // Scans in list order, so the earliest usable deck in the list wins; returns null when
            // the list is empty or no deck is usable.
            foreach (CardDeckModel deck in this.mDecks)
            {
                if (deck.Usable())
                    return deck;
            }

            return null;
        }

        /// <summary>
        /// 使用可能なデッキが存在するか
        /// </summary>
        public bool ExistUsableDeck()
        {
            return this.GetFirstUsableDeck() != null;
        }

        /// <summary>
        /// Card.Special系の情報を外部から取得.
        ///  デッキの種類によって、参照先が異なる.
        /// </summary>
        public CardSpecialInfo GetCardSpecialInfo(ImmutableCardModel card)
        {
            // Passes the question to the shared Info, so the answer depends on the deck type's
            // info and not on the card alone.
            return this.Info.GetCardSpecialInfo(card);
        }

        /// <summary>
        /// 使用可能なデッキかの判定.
        /// </summary>
        /// <param name="deckNo">Deck no.</param>
        public bool IsUsableDeckNo(int deckNo)
        {
            // Deck numbers outside 1..DeckCount give false instead of throwing; with 3 decks,
            // deckNo 0 or 4 gives false and deckNo 3 checks index 2.
            if (deckNo <= 0 || this.DeckCount < deckNo)
                return false;
            return this.mDecks[deckNo - 1].Usable();
        }

        /// <summary>
        /// 初期化されてない状態を判定.
        /// </summary>
        /// <param name="deckNo">Deck no.</param>
        public bool IsEmptyDeckNo(int deckNo)
        {
            // Uses the same range guard as IsUsableDeckNo, so an out-of-range number counts as not
            // empty.
            if (deckNo <= 0 || this.DeckCount < deckNo)
                return false;
            return this.mDecks[deckNo - 1].IsEmpty();
        }

        public System.Collections.IEnumerator GetEnumerator()
        {
            return new ListEnumerator<CardDeckModel>(this.mDecks);
        }

        /// <summary>
        /// デッキを更新する. 
        /// </summary>
        public void ChangeCardDeck(CardDeckModel newDeck)
        {
            // Replaces only the first deck whose No matches, at the same list position; if none
            // matches, the list is left unchanged. The break also ends enumeration right after the
            // list is written to.
            int count = 0;
            foreach (CardDeckModel d in this.mDecks)
            {
                if (d.No == newDeck.No)
                {
                    this.mDecks[count] = newDeck;
                    break;
                }
                ++count;
            }
        }

        public CardDeckModel RemoveDeck(int deckNo)
        {
            // Puts a fresh empty deck with the same type, number and Info into slot deckNo-1
            // instead of shrinking the list, so later decks keep their positions. deckNo must be
            // within 1..DeckCount. The new deck is returned to the caller.
            CardDeckModel newEmptyDeck = new CardDeckModel(this.Type, deckNo, this.Info);
            this.mDecks[deckNo - 1] = newEmptyDeck;
            return newEmptyDeck;
        }
        
        /// <summary>
        /// デッキ名を変更する.
        /// </summary>
        public void ChangeDeckName(int deckNo, string newDeckName)
        {
            // Uses the same 1-based lookup (deckNo must be within range) and renames the existing
            // deck object in place.
            CardDeckModel deck = this.mDecks[deckNo - 1];
            deck.ChangeDeckName(newDeckName);
        }

        public void ChangeLastUseDeckNo(int deckNo)
        {
            // Only records the number; nothing here checks it against DeckCount.
            this.LastUseDeckNo = deckNo;
        }

        public void RemoveCardByUqId(string uqId)
        {
            // Runs on every deck, so a card held in several decks is removed from each.
            foreach (CardDeckModel deck in this.mDecks)
            {
                deck.RemoveCardByUqId(uqId);
            }
        }

        public void ReplaceCard(ImmutableCardModel after)
        {
            // Every deck receives the replacement card; how a deck matches it is decided inside
            // CardDeckModel.
            foreach (CardDeckModel deck in this.mDecks)
            {
                deck.ReplaceCard(after);
            }
        }

        /// <summary>
        /// ParseList calls this protected factory for each list item; cardBox is null when parsing
        /// trial decks.
        /// </summary>
        protected CardDeckModel CreateDeck(JSONNode node, CardBoxModel cardBox)
        {
            return new CardDeckModel(this.Type, node, cardBox);
        }

        private void Parse(JSONNode node, CardBoxModel cardBox)
        {
            // A null node leaves Info null, LastUseDeckNo 0 and the list empty.
            if (node == null)
            {
                UnityEngine.Debug.LogWarning("node is null");
                return;
            }
            
            // Info must exist before ParseList, because each deck is given this same instance. A
            // missing "last_use_deck_no" then defaults to 1.
            this.Info = new DeckTypeInfoModel(this.Type, node);

            //--------------------------------------------------------------
            //  コレクション（実質リスト）
            //--------------------------------------------------------------
            this.LastUseDeckNo = ParseJSONValue<int>(node: node, key: "last_use_deck_no", defaultValue: 1);

            this.ParseList(node, cardBox);
        }

        /// <summary>
        /// 体験デッキ情報のパーズ
        /// （デッキの使用回数に制限はない）
        /// </summary>
        /// <param name="node">Node.</param>
        private void ParseTrial(JSONNode node)
        {
            this.Info = new DeckTypeInfoModel(this.Type, node);

            // The last-used trial deck is stored as a trial deck id, not a number, so the list has
            // to be parsed before that id can be matched.
            this.ParseList(node, null);

            string lastUseBattleTrialDeckId = ParseJSONValue<string>(node: node, key: "last_use_deck_id", defaultValue: null);
            CardDeckModel deck = (lastUseBattleTrialDeckId != null)
                ? this.mDecks.FirstOrDefault(delegate(CardDeckModel deck_) {
                    return (deck_.TrialDeckId == lastUseBattleTrialDeckId);
                })
                : null;

            // The matched deck's No is used if found, else 1 if any deck exists, else 0. For
            // example, an id that matches nothing in a 2-deck list gives 1.
            this.LastUseDeckNo = (deck == null) ? ((this.mDecks.Count == 0) ? 0 : 1) : deck.No;
        }

        private void ParseList(JSONNode node, CardBoxModel cardBox)
        {
            //--------------------------------------------------------------
            //  コレクション（実質リスト）
            //--------------------------------------------------------------

            if (ValidateJSONValue(node: node, key: "list"))
            {
                // Each array item becomes a deck in array order, so the JSON order sets the list
                // positions that the 1-based lookups index into.
                JSONArray jsonList = node["list"].AsArray;
                foreach (JSONNode itemNode in jsonList)
                {
                    CardDeckModel itemDeck = this.CreateDeck(node: itemNode, cardBox: cardBox);
                    // Every deck shares the list's single Info instance.
                    itemDeck.Info = this.Info;
                    this.mDecks.Add(itemDeck);
                }
            }
            else
            {
                // A missing "list" key only logs a warning and leaves the list empty.
                UnityEngine.Debug.LogWarning("node['list'] is null");
            }
        }

    } // class
} // namespace
