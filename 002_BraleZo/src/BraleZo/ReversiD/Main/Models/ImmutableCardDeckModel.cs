/*
 * Models one deck of up to 16 cards and the rules for editing and validating it. A deck comes from
 * one of three sources. A normal or cup JSON entry lists card uqids that are looked up in the
 * player's shared card box. A trial entry embeds full card data. The number-only constructor
 * starts empty. The cards sit in a MutableCardBoxModel that the selection checks, the totals and
 * GetIncompleteReasons all read. Usable() is true only when GetIncompleteReasons finds nothing,
 * and the leader is tracked by uqid rather than by position.
 */
namespace BraleZo.ReversiD.Main.Models
{
    using System.Linq;
    using SimpleJSON;
    using System.Collections;
    using System.Collections.Generic;
    using BraleZo.ReversiD.Common;
    using BraleZo.ReversiD.Models;


    public class ImmutableCardDeckModel : AppModel, IEnumerable
    {
        /// <summary>
        /// CalculateATKTTotalByTribe scales the leader's ATK by this and rounds it; at 1 the leader
        /// counts at its plain ATK.
        /// </summary>
        public const float LEADER_CARD_ATK_MULTIPLY = 1f;
        // デッキに所持できるカードの数
        public const int CAPACITY = 16;

        /// <summary>
        /// Holds the deck's cards, exposed read-only through CardBox and the indexer.
        /// </summary>
        protected MutableCardBoxModel mCardBox;

        /// <summary>
        /// Builds an empty deck for a given number; when typeInfo is null, a fresh one is made for
        /// the type.
        /// </summary>
        public ImmutableCardDeckModel(DeckType deckType, int deckNo, DeckTypeInfoModel typeInfo)
        {
            No = deckNo;
            Type = deckType;
            if (typeInfo == null)
            {
                TypeInfo = new DeckTypeInfoModel(Type, null);
            }
            else
            {
                if (typeInfo.Type != Type)
                {
                    new System.Exception("DeckType is mismatch.Check your code.");
                }
                TypeInfo = typeInfo;
            }

            mCardBox = new MutableCardBoxModel();
            ParseDeckName(null);
        }

        /// <summary>
        /// Trial entries embed card data, while other types resolve uqids through cardBox, so
        /// cardBox must be non-null for them.
        /// </summary>
        public ImmutableCardDeckModel(DeckType deckType, JSONNode node, ImmutableCardBoxModel cardBox)
        {
            Type = deckType;
            mCardBox = new MutableCardBoxModel();
            if (deckType == DeckType.TRIAL_DECK)
            {
                ParseTrial(node);
            }
            else
            {
                Parse(node, cardBox);
            }
        }

        /// <summary>
        /// For trial decks this holds a node built in ParseTrial in the card_uqid/leader_card_uqid
        /// shape, not the source node.
        /// </summary>
        public JSONNode OriginalNode { get; protected set; }

        public DeckType Type { get; protected set; }

        public DeckTypeInfoModel TypeInfo { get; internal set; }

        /// <summary> デッキ番号</summary>
        public int No { get; protected set; }

        /// <summary> リーダーカードのUqId</summary>
        public string LeaderCardUqId { get; protected set; }

        public ImmutableCardBoxModel CardBox { get { return mCardBox; } }

        public ImmutableCardModel this[int index]
        { get { return mCardBox[index]; } }

        /// <summary>
        /// 表示用デッキ名(デフォルトはデッキ+デッキの番号)
        /// </summary>
        /// <value>The name.</value>
        public string DeckName { get; set; }

        /// <summary> デッキID</summary>
        public string TrialDeckId { get; protected set; }

        /// <summary>
        /// デッキの説明
        /// </summary>
        /// <value>The description.</value>
        public string Description { get; protected set; }

        /// <summary>
        /// デッキの説明（アセットバンドル名）
        /// </summary>
        /// <value>The description asset bundle name.</value>
        public string DescriptionAssetBundleName { get; protected set; }

        /// <summary>
        /// Prefixes DeckName with a Japanese label for the type; an unknown type logs a warning and
        /// returns an empty string.
        /// </summary>
        public string GetDeckNameDescrption()
        {
            string name = string.Empty;
            switch (Type)
            {
                case DeckType.NORMAL:
                    name = "通常デッキの" + DeckName;
                    break;
                case DeckType.CUP:
                    name = "カップ戦専用デッキの" + DeckName;
                    break;
                case DeckType.TRIAL_DECK:
                    name = "お試しデッキの" + DeckName;
                    break;
                default:
                    UnityEngine.Debug.LogWarning("Invalid DeckType: " + Type);
                    break;
            }

            return name;
        }

        public bool Usable()
        {
            return GetIncompleteReasons().Count == 0;     
        }

        /// <summary>
        /// Usable() as the deck history reads it.
        /// </summary>
        public bool UsableDeck
        {
            get { return Usable(); }
        }

        public bool IsEmpty()
        {
            return (CardBox.Count == 0);
        }

        /// <summary>
        /// Empty decks, trial decks and normal decks numbered below 2 can't be removed. For
        /// example, normal deck 2 with cards returns true, and a cup deck with cards is removable
        /// at any number.
        /// </summary>
        public bool Removable()
        {
            if (IsEmpty())
            {
                return false;
            }

            if (Type == DeckType.TRIAL_DECK)
            {
                return false;
            }
            
            if (Type == DeckType.NORMAL
                && No < 2)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Gets the leader card.
        /// Return null if not found.
        /// </summary>
        /// <returns>The leader card.</returns>
        public ImmutableCardModel GetLeaderCard()
        {
            var index = GetLeaderCardIndex();
            if (index >= 0)
            {
                return this[index];
            }

            return null;
        }

        /// <summary>
        /// 平均攻撃力を計算して返します
        /// </summary>
        /// <returns>The attack average.</returns>
        public float GetAttackAverage()
        {
            // Division by the full capacity: a total of 50 gives 3.125, and a short
            // deck still divides by 16.
            return GetAttackTotal() / (float)CAPACITY;
        }

        public int GetAttackTotal()
        {
            // Only the three tribes are summed, so a card whose Tribe is none of GOD, DEMON or
            // DRAGON adds nothing.
            return GetDemonATKTotal() + GetDragonATKTotal() + GetGodATKTotal();
        }

        public int GetHPTotal()
        {
            int total = 0;
            foreach (ImmutableCardModel card in this)
            {
                // Null entries are skipped here and in the other totals.
                if (card == null)
                {
                    continue;
                }

                total += card.HP;
            }

            return total;
        }

        public int GetCostTotal()
        {
            int total = 0;
            foreach (ImmutableCardModel card in this)
            {
                if (card == null)
                {
                    continue;
                }

                total += card.Cost;
            }

            return total;
        }

        public int GetGodATKTotal()
        {
            return CalculateATKTTotalByTribe(Tribe.GOD);
        }

        public int GetDemonATKTotal()
        {
            return CalculateATKTTotalByTribe(Tribe.DEMON);
        }

        public int GetDragonATKTotal()
        {
            return CalculateATKTTotalByTribe(Tribe.DRAGON);
        }

        public int GetLeaderCardIndex()
        {
            // GetLeaderCard turns a negative result from this into null.
            return (SearchIndexByUqId(LeaderCardUqId));
        }

        public MutableCardDeckModel MutableCopy()
        {
            return new MutableCardDeckModel(this);
        }

        /// 探してなかったら-1が返る
        public int SearchIndexByUqId(string uqId)
        {
            return mCardBox.SearchIndexByUqId(uqId);
        }

        public bool Contains(string uqId)
        {
            return mCardBox.ContainsByUqId(uqId);
        }

        /// 追加しようとしているカードが自分自身の場合は無視する
        public bool IsInvalidSameCardLimit(ImmutableCardModel card, ImmutableCardModel editingCard = null)
        {
            // Counts the deck cards that share card's RootCardId, skipping editingCard by
            // reference, and returns true as soon as the count reaches card.DeckLimitCount. With a
            // limit of 2 and two copies already in the deck, adding a third returns true.
            // Replacing one of those two, passed as editingCard, counts only 1 and returns false.
            var sameCardCount = 0;
            foreach (ImmutableCardModel c in mCardBox)
            {
                if (editingCard == c)
                {
                    continue;
                }

                if (card.RootCardId == c.RootCardId)
                {
                    sameCardCount++;
                    if (sameCardCount >= card.DeckLimitCount)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        public bool ValidateMaxCost(ImmutableCardModel beforeCard, ImmutableCardModel afterCard)
        {
            if (TypeInfo == null)
            {
                UnityEngine.Debug.LogError("deck.TypeInfo is null");
                return false;
            }

            // A null beforeCard means a pure addition. Example: a total of 40 where a cost-5 card
            // is replaced by a cost-8 one gives 43, which is valid only if MaxCost is at least 43.
            int beforeCost = (beforeCard == null) ? 0 : beforeCard.Cost;
            int afterCost = afterCard.Cost;

            int total = GetCostTotal() - beforeCost + afterCost;
            return TypeInfo.MaxCost >= total;
        }

        public bool IsMaxSelected()
        {
            return (CardBox.Count >= CAPACITY);
        }

        public CardDisableReason SelectableCard(ImmutableCardModel newCard, ImmutableCardModel selectedCard = null)
        {
            // When replacing a selected card, the new card must not already be in the deck; when
            // adding, the deck must have room. The limit and cost checks follow in that order, so
            // the first one that fails is the reason returned.
            if (selectedCard != null)
            {
                if (Contains(newCard.UqId))
                {
                    return CardDisableReason.BUSY;
                }
            }
            else
            {
                if (IsMaxSelected())
                {
                    return CardDisableReason.MAX_SELECTED;
                }
            }

            if (IsInvalidSameCardLimit(newCard, selectedCard))
            {
                return CardDisableReason.SAME_CARD_LIMIT;
            }

            if (!ValidateMaxCost(selectedCard, newCard))
            {
                return CardDisableReason.MAX_COST;
            }

            return CardDisableReason.OK;
        }

        public List<IncompleteDeckReason> GetIncompleteReasons()
        {
            var incompleteReasons = new List<IncompleteDeckReason>();

            // An empty deck collects EMPTY and also SHORT_CARD, since 0 differs from CAPACITY; a
            // full deck of 16 can still fail on cost or a missing leader.
            if (IsEmpty())
            {
                incompleteReasons.Add(IncompleteDeckReason.EMPTY);
            }

            if (CardBox.Count != CAPACITY)
            {
                incompleteReasons.Add(IncompleteDeckReason.SHORT_CARD);
            }

            if (TypeInfo.MaxCost < GetCostTotal())
            {
                incompleteReasons.Add(IncompleteDeckReason.COST_OVER);
            }

            if (GetLeaderCard() == null)
            {
                incompleteReasons.Add(IncompleteDeckReason.LEADER_CARD);
            }

            return incompleteReasons;
        }

        public void SortDeck(DeckCardSortType sort = DeckCardSortType.RARITY)
        {
            // After the display sort, the leader card is moved to index 0 so it leads the deck; if
            // the leader uqid is not in the box, the sorted order stays as it is.
            mCardBox.SortForDeckDisplay(sort);

            var count = mCardBox.Cards.Count;
            for (int i = 0; i < count; i++)
            {
                if (LeaderCardUqId == mCardBox.Cards[i].UqId)
                {
                    var card = mCardBox.Cards[i];
                    mCardBox.Cards.RemoveAt(i);
                    mCardBox.Cards.Insert(0, card);
                    break;
                }
            }
        }

        public IEnumerator GetEnumerator(){
            // Enumeration goes through DeckEnumerator, so foreach over a deck yields its
            // ImmutableCardModel items.
            return new DeckEnumerator(this);
        }

        /// <summary>
        /// Returns a <see cref="System.String"/> that represents the current <see cref="BraleZo.ReversiD.Main.Models.ImmutableCardDeckModel"/>.
        /// </summary>
        /// <returns>A <see cref="System.String"/> that represents the current <see cref="BraleZo.ReversiD.Main.Models.ImmutableCardDeckModel"/>.</returns>
        public override string ToString()
        {
            return string.Format("[ImmutableCardDeckModel: OriginalNode={0}, Type={1}, TypeInfo={2}, No={3}, LeaderCardUqId={4}, CardBox={5}{6}, DeckName={7}, TrialDeckId={8}, Description={9}, DescriptionAssetBundleName={10}]", OriginalNode, Type, TypeInfo, No, LeaderCardUqId, CardBox, string.Empty, DeckName, TrialDeckId, Description, DescriptionAssetBundleName);
        }

        protected virtual ImmutableCardModel CreateCard(JSONNode node)
        {
            // Used only for trial cards; subclasses can override it to build another card type.
            return new ImmutableCardModel(node);
        }

        private void Parse(JSONNode node, ImmutableCardBoxModel cardBox)
        {
            if (node == null)
            {
                UnityEngine.Debug.LogError("Deck node is null. Don't use this construcor.");
                return;
            }

            OriginalNode = node;

            // A missing deck_no parses as 0, and a missing leader as null.
            No = ParseJSONValue(node, "deck_no", 0);
            LeaderCardUqId = ParseJSONValue(node, "leader_card_uqid", (string)null);
            if (!ValidateJSONValue(node, "card_uqid"))
            {
                UnityEngine.Debug.LogError("bad json node.card_uqid key is null.");
            }
            var uqIdJsons = node["card_uqid"].AsArray;
            // Uqids absent from the shared box are skipped, so the deck may hold fewer cards than
            // listed; AddCard also drops a card already present.
            foreach (JSONNode idJson in uqIdJsons)
            {
                var uqId = idJson.Value;
                var index = cardBox.SearchIndexByUqId(uqId);
                if (index < 0)
                {
                    continue;
                }

                var card = cardBox[index];
                mCardBox.AddCard(card);
            }

            ParseDeckName(node);
        }

        /// DeckNo is null
        private void ParseTrial(JSONNode node)
        {
            No = ParseJSONValue(node, "deck_no", 0);
            TrialDeckId = ParseJSONValue(node,  "trial_deck_id", (string)null);
            DescriptionAssetBundleName = ParseJSONValue(node,  "desc_asset", (string)null);
            Description = ParseJSONValue(node,  "desc", string.Empty);

            ParseDeckName(node);

            // Rebuilds a node in the normal-deck shape so that trial decks can be handled like the
            // others.
            OriginalNode = new JSONClass();
            OriginalNode["card_uqid"] = new JSONArray();
            var cJsons = node["card"].AsArray;
            foreach (JSONNode c in cJsons)
            {
                var card = CreateCard(c);
                mCardBox.AddCard(card);

                OriginalNode["card_uqid"].Add((JSONNode)card.UqId);
            }
            // The first embedded card becomes the leader.
            LeaderCardUqId = mCardBox[0].UqId;
            OriginalNode["leader_card_uqid"] = (LeaderCardUqId);
        }

        private void ParseDeckName(JSONNode node)
        {
            // Defaults to "デッキ" plus the number padded to two digits: No 3 gives "デッキ03" and No 12
            // gives "デッキ12".
            DeckName = ParseJSONValue(node, "name", "デッキ" + No.ToString().PadLeft(2, '0'));
        }

        private int CalculateATKTTotalByTribe(Tribe tribe)
        {
            int total = 0;
            foreach (ImmutableCardModel card in this)
            {

                if (card == null)
                {
                    continue;
                }
                // Only cards of the given tribe contribute, and the leader is matched by uqid.
                if (card.Tribe == tribe)
                {
                    if (card.UqId == LeaderCardUqId)
                    {
                        total += UnityEngine.Mathf.RoundToInt(card.ATK * LEADER_CARD_ATK_MULTIPLY);
                    }
                    else
                    {
                        total += card.ATK;
                    }
                }
            }

            return total;
        }

        /// <summary>
        /// Reads CardBox on each access to Current, starting before the first card; Reset returns
        /// to that state so the enumerator can be reused.
        /// </summary>
        private class DeckEnumerator : IEnumerator
        {
            ImmutableCardDeckModel mDeck;
            int mIndex;

            public DeckEnumerator(ImmutableCardDeckModel list)
            {
                mDeck = list;
                mIndex = -1;
            }

            public object Current { get { return mDeck.CardBox[mIndex]; } }

            public bool MoveNext()
            {
                // The first call moves to index 0 and later calls advance by one. It returns false
                // once the index reaches CardBox.Count, so an empty deck yields nothing.
                if (mIndex < 0) {
                    mIndex = 0;
                }
                else {
                    mIndex++;
                }

                if (mIndex >= mDeck.CardBox.Count) {
                    return false;
                }

                return true;
            }

            public void Reset(){
                mIndex = -1;
            }
        }
    }
}
