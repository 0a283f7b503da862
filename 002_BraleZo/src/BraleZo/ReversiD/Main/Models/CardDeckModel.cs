/*
 * Models a deck of up to 16 cards whose leader is stored only as a card uqid, so every leader
 * lookup is a linear search of the list. A deck can be built empty for a type and number, parsed
 * from JSON, or copied from another deck. For non-trial decks the JSON lists uqids that are looked
 * up in a card box, while trial decks carry full card data and take their first card as leader.
 * SelectableCard and ValidateMaxCost let callers test a change before AddCard or ReplaceCard
 * applies it. GetIncompleteReasons and Usable judge the finished deck against the exact size, the
 * cost limit read from Info, and whether the leader is present.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main.Helpers;
using BraleZo.ReversiD.Models;
using SimpleJSON;
using UnityEngine;

namespace BraleZo.ReversiD.Main.Models
{
    public class CardDeckModel : AppModel , System.Collections.IEnumerable ,ICardDeck
    {
        /// <summary>
        /// The exact card count a usable deck must have; AddCard refuses to grow the list past it.
        /// </summary>
        public const int CAPACITY = 16;
        /// <summary>
        /// Positions in this list are what SearchIndexByUqId returns and what the indexer reads;
        /// the totals and searches skip null entries.
        /// </summary>
        protected List<ImmutableCardModel> mList = new List<ImmutableCardModel>();

        public CardDeckModel()
        {
            
        }

        /// <summary>
        /// Builds an empty deck; with no typeInfo a DeckTypeInfoModel is created for the type, and
        /// SetDeckName(null) gives the numbered default name.
        /// </summary>
        public CardDeckModel(DeckType deckType, int deckNo, DeckTypeInfoModel typeInfo)
        {
            No = deckNo;
            Type = deckType;

            if (typeInfo == null) {
                Info = new DeckTypeInfoModel(Type);
            } else {
                if (typeInfo.Type != Type) {
                    new Exception("DeckType is mismatch.Check your code.");
                }

                Info = typeInfo;
            }

            SetDeckName(null);
        }

        /// <summary>
        /// Info is not set here, so it stays null until assigned through its public setter. The
        /// name is set last because the default name needs No, which the parse step fills in.
        /// </summary>
        public CardDeckModel(DeckType deckType,JSONNode node,ICardBox cardBox)
        {
            Type = deckType;

            if (deckType == DeckType.TRIAL_DECK) {
                ParseTrial(node);
            } else {
                Parse(node, cardBox);
            }

            SetDeckName(ParseJSONValue<string>(node, "name"));
        }

        /// <summary>
        /// The chained constructor sets type, number and the same Info object, and the remaining
        /// fields are then copied. When other is a CardDeckModel, the list is new but holds the
        /// same card objects, so changing cards through the copy also changes them in the original.
        /// </summary>
        public CardDeckModel(ICardDeck other) : this(other.Type, other.No, other.Info)
        {
            LeaderCardUqId = other.LeaderCardUqId;
            TrialDeckId = other.TrialDeckId;
            Description = other.Description;
            DescriptionAssetBundleName = other.DescriptionAssetBundleName;
            SetDeckName(other.DeckName);
            mList = other.ToList();
        }

        /// <summary>
        /// Builds NORMAL deck No 1 from full card data, adding cards in array order through AddCard
        /// (which drops repeated uqids and anything past 16), and makes the last array entry the
        /// leader.
        /// </summary>
        public static CardDeckModel CreateFirstPlay(JSONArray cards)
        {
            var deck   = new  CardDeckModel(DeckType.NORMAL,1,null);
            var length = cards.Count;
            MutableCardModel card = null;

            for (int i = 0; i < length; i++) {
                card = new MutableCardModel(cards[i]);
                deck.AddCard(card);
            }

            //　リーダーはリストの最後のやつで。
            deck.ChangeLeaderCard(card.UqId);
            return deck;
        }

        /// <summary>
        /// Returns null when no leader id is set or when the id matches no card in the list.
        /// </summary>
        public virtual ImmutableCardModel GetLeaderCard()
        {
            int index = GetLeaderCardIndex();

            if (index < 0) {
                return null;
            }

            return this[index];
        }
        
        public DeckType Type { get; protected set; }

        public DeckTypeInfoModel Info { get; set; }
        
        public int No { get; protected set; }

        public string LeaderCardUqId { get; protected set; }
        
        /// <summary>
        /// インデックスでカードモデルを返す。
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public ImmutableCardModel this[int index]
        {
            get {
                return mList[index];
            }
        }

        public string DeckName { get; private set; }
        public string TrialDeckId { get; protected set; }
        public string Description { get; protected set; }
        public string DescriptionAssetBundleName { get; protected set; }

        public int Count
        {
            get {
                return mList.Count;
            }
        }

        public List<ImmutableCardModel> ToList()
        {
            return mList.ToList();
        }

        public string GetDeckNameDescrption()
        {
            // Joins the type name from DeckHelper and DeckName with の; a null DeckName is replaced
            // by " - " and kept, so this call also changes the model.
            var name = DeckHelper.GetDeckTypeName(Type);

            if (DeckName == null) {
                DeckName = " - ";
            }

            name += "の" + DeckName;
            return name;
        }

        /// <summary>
        /// 使用可能かどうか。
        /// </summary>
        /// <returns></returns>
        public bool Usable()
        {
            // Usable exactly when GetIncompleteReasons finds nothing, so any override of that
            // method changes this result too.
            return GetIncompleteReasons().Count == 0;
        }

        /// <summary>
        /// 中身が1つもないかどうか
        /// </summary>
        /// <returns></returns>
        public bool IsEmpty()
        {
            return mList.Count == 0;
        }

        /// <summary>
        /// このデッキは消すことが出来るかどうか
        /// </summary>
        /// <returns></returns>
        public bool Removable()
        {
            // Rules are checked in order: empty decks and trial decks can't be removed, normal
            // deck No 1 can't be removed while No 2 and up can, and decks of any other type that
            // hold cards can.
            if (IsEmpty()) {
                return false;
            }

            if (Type == DeckType.TRIAL_DECK) {
                return false;
            }

            if (Type == DeckType.NORMAL) {
                return No >= 2;
            }

            return true;
        }

        /// <summary>
        /// デッキの総攻撃力を返す
        /// </summary>
        /// <returns></returns>
        public virtual int GetAttackTotal()
        {
            // Only three tribes are summed, so a card whose Tribe is none of DEMON, DRAGON or GOD
            // adds nothing.
            return GetDemonAttackTotal() + GetDragonAttackTotal() + GetGodAttackTotal();
        }

        /// <summary>
        /// デッキ内の神族の総攻撃力を返すメソッド
        /// </summary>
        /// <returns></returns>
        public int GetGodAttackTotal()
        {
            return CalculateAttackTotalByTribe(Tribe.GOD);
        }

        /// <summary>
        /// デッキ内の魔族の総攻撃力を返すメソッド。
        /// </summary>
        /// <returns></returns>
        public int GetDemonAttackTotal()
        {
            return CalculateAttackTotalByTribe(Tribe.DEMON);
        }

        /// <summary>
        /// デッキ内の竜族の総攻撃力を返すメソッド。
        /// </summary>
        /// <returns></returns>
        public int GetDragonAttackTotal()
        {
            return CalculateAttackTotalByTribe(Tribe.DRAGON);
        }

        /// <summary>
        /// デッキ内のHPの総計を返すメソッド。
        /// </summary>
        /// <returns></returns>
        public virtual int GetHPTotal()
        {
            var total = 0;

            foreach (ImmutableCardModel card in this) {
                if (card == null) {
                    continue;
                }

                total += card.HP;
            }

            return total;
        }

        /// <summary>
        /// デッキ内のコストの合計を返すメソッド。
        /// </summary>
        /// <returns></returns>
        public virtual int GetCostTotal()
        {
            var total = 0;

            foreach (ImmutableCardModel card in this) {
                if (card == null) {
                    continue;
                }

                total += card.Cost;
            }

            return total;
        }

        public virtual int GetMaxCost()
        {
            // Needs Info to be set; the two-argument ValidateMaxCost checks for null Info before
            // calling here.
            return Info.MaxCost;   
        }

        /// <summary>
        /// リーダーの要素がリストの何番目に入っているかを返すメソッド。
        /// </summary>
        /// <returns></returns>
        public int GetLeaderCardIndex()
        {
            // Returns -1 when the stored id is not found in the list.
            return SearchIndexByUqId(LeaderCardUqId);
        }

        /// <summary>
        /// 指定したUqIdのカードのインデックスを返す。
        /// </summary>
        /// <returns></returns>
        public int SearchIndexByUqId(string uqId)
        {
            // Every slot is counted, null ones included, so the result is a valid index into
            // mList; -1 means no non-null card has this uqid.
            int index = 0;

            foreach (ImmutableCardModel card in mList) {
                if (card != null && card.UqId == uqId) {
                    return index;
                }

                index++;
            }

            return -1;
        }

        public bool Contains(string uqId)
        {
            return SearchIndexByUqId(uqId) >= 0;
        }

        public bool ValidateMaxCost(ImmutableCardModel beforeCard, ImmutableCardModel afterCard)
        {
            // Covers decks built from JSON, which leave Info null; the change is logged and
            // reported as invalid instead of reading MaxCost.
            if (Info == null) {
                Debug.LogError("deck.TypeInfo is null");
                return false;
            }

            return ValidateMaxCost(beforeCard, afterCard, GetMaxCost());
        }

        /// <summary>
        /// デッキコストを超えないかどうか。
        /// </summary>
        /// <returns></returns>
        public bool ValidateMaxCost(ImmutableCardModel beforeCard, ImmutableCardModel afterCard, int maxCost)
        {
            // Computes the cost total after swapping beforeCard out and afterCard in; a null
            // beforeCard means a plain addition. Example: a total of 40, a before cost of 5 and an
            // after cost of 8 give 43, which is allowed when maxCost is 43 or more.
            var before = beforeCard == null ? 0 : beforeCard.Cost;
            var after = afterCard.Cost;
            var total = GetCostTotal() - before + after;

            return maxCost >= total;
        }

        /// <summary>
        /// カードをこれ以上デッキから追加出来るかどうか
        /// </summary>
        /// <returns></returns>
        public bool IsMaxSelected()
        {
            return mList.Count >= CAPACITY;
        }

        /// <summary>
        /// カードを選択可能かどうか。
        /// 選択不可能な場合は理由も返す。
        /// </summary>
        /// <returns></returns>
        public CardDisableReason SelectableCard(ImmutableCardModel replacingCard, ImmutableCardModel newCard)
        {
            // Checks run in order and the first failure is returned: the new card is already in
            // the deck, then the 16-card limit, then the same-card limit, then cost.
            if (Contains(newCard.UqId)) {
                return CardDisableReason.BUSY;
            }

            // The capacity check is skipped only when replacingCard is in the deck, since a swap
            // keeps the count the same; a replacingCard that is not in the deck counts as an
            // addition.
            if (replacingCard == null || !Contains(replacingCard.UqId)) {
                if (IsMaxSelected()) {
                    return CardDisableReason.MAX_SELECTED;
                }
            }

            if (IsInvalidSameCardLimit(newCard, replacingCard)) {
                return CardDisableReason.SAME_CARD_LIMIT;
            }

            if (!ValidateMaxCost(replacingCard, newCard)) {
                return CardDisableReason.MAX_COST;
            }

            return CardDisableReason.OK;
        }

        /// <summary>
        /// デッキが使用出来ない理由を返す。使用可能なら空のリストを返す。
        /// </summary>
        /// <returns></returns>
        public virtual List<IncompleteDeckReason> GetIncompleteReasons()
        {
            // Collects every failing rule instead of stopping at the first; an empty deck, for
            // example, yields EMPTY, SHORT_CARD and LEADER_CARD together.
            List<IncompleteDeckReason> reasons= new List<IncompleteDeckReason>();

            if (IsEmpty()) {
                reasons.Add(IncompleteDeckReason.EMPTY);
            }

            // Requires exactly CAPACITY cards, so a deck of 15 is reported as short.
            if (mList.Count != CAPACITY) {
                reasons.Add(IncompleteDeckReason.SHORT_CARD);
            }

            if (GetMaxCost() < GetCostTotal()) {
                reasons.Add(IncompleteDeckReason.COST_OVER);
            }

            if (GetLeaderCard() == null) {
                reasons.Add(IncompleteDeckReason.LEADER_CARD);
            }

            return reasons;
        }

        public CardDeckModel MutableCopy()
        {
            // Info and the card objects are shared with this deck; only the list itself is new.
            return new CardDeckModel(this);
        }

        public System.Collections.IEnumerator GetEnumerator()
        {
            return new ListEnumerator<ImmutableCardModel>(mList);
        }

        // デッキの情報を変更する
        public void ChangeLeaderCard(string uqId)
        {
            // The id is not checked against the list; an id absent from the list makes
            // GetLeaderCard return null and GetIncompleteReasons report LEADER_CARD.
            LeaderCardUqId = uqId;
        }

        /// <summary>
        /// Puts after into the slot of the card with before's uqid, and moves the leader to after
        /// when before was the leader. Does nothing when before is null or not in the deck.
        /// </summary>
        public void ReplaceCard(ImmutableCardModel before, ImmutableCardModel after)
        {
            if (before == null) {
                return;
            }

            var index = SearchIndexByUqId(before.UqId);

            if (index < 0) {
                return;
            }

            ReplaceCardAtIndex(index, after);
        }

        /// <summary>
        /// Replaces the card that has the same uqid as after, keeping its slot; the leader id needs
        /// no change because the uqids match.
        /// </summary>
        public void ReplaceCard(ImmutableCardModel after)
        {
            if (after == null) {
                return;
            }

            var index = SearchIndexByUqId(after.UqId);

            if (index < 0) {
                return;
            }

            ReplaceCardAtIndex(index, after);
        }

        public void AddCard(ImmutableCardModel card)
        {
            // Only the capacity case is logged; null cards and uqids already present are ignored
            // silently.
            if (mList.Count >= CAPACITY) {
                Debug.LogError("Over CAPACITY");
                return;
            }

            if (card == null) {
                return;
            }

            var index = SearchIndexByUqId(card.UqId);

            // 既にデッキに入っているカードは無視する。
            if (index >= 0) {
                return;
            }

            mList.Add(card);
        }

        /// <summary>
        /// 指定したカードをデッキから削除する。
        /// リーダーで使用していた場合はリーダーから削除される。
        /// </summary>
        /// <param name="uqId"></param>
        public void RemoveCardByUqId(string uqId)
        {
            // The leader id is also cleared when the removed card was the leader, so GetLeaderCard
            // returns null afterwards.
            var index = SearchIndexByUqId(uqId);

            if (index == -1) {
                return;
            }

            mList.RemoveAt(index);

            if (LeaderCardUqId == uqId) {
                LeaderCardUqId = null;
            }
        }

        /// <summary>
        /// 全てのデータをクリアする
        /// </summary>
        public void ClearAll()
        {
            LeaderCardUqId = null;
            mList.Clear();
        }

        public void ChangeDeckName(string newName)
        {
            // Trial deck names stay as parsed from JSON and are not changed here.
            if (Type == DeckType.TRIAL_DECK) {
                return;
            }

            SetDeckName(newName);
        }

        public void ApplyElementCorrection(IElementCorrection elementCorrection)
        {
            // Overwrites HP and ATK on each card with values DeckHelper derives from the
            // correction. The cards must be MutableCardModel instances, and because they may be
            // shared with a card box or a copied deck, the new values show there as well.
            if (elementCorrection == null) {
                return;
            }

            foreach (ImmutableCardModel card in this) {
                var mCard = card as MutableCardModel;
                mCard.HP = DeckHelper.GetSpecialHP(elementCorrection, card);
                mCard.ATK = DeckHelper.GetSpecialATK(elementCorrection, card);
            }
        }

        /// <summary>
        /// Builds each trial-deck card from its JSON; subclasses can override it to create a
        /// different card type.
        /// </summary>
        protected virtual ImmutableCardModel CreateCard(JSONNode node)
        {
            return new MutableCardModel(node);
        }

        protected void SetDeckName(string newName)
        {
            // A null or empty name falls back to デッキ plus No padded to two digits: No 3 gives
            // デッキ03 and No 12 gives デッキ12.
            if (string.IsNullOrEmpty(newName)) {
                DeckName = "デッキ" + No.ToString().PadLeft(2, '0');
            }
            else {
                DeckName = newName;
            }
        }

        private void Parse(JSONNode node, ICardBox cardBox)
        {
            if (node == null) {
                Debug.LogError("Deck node is null. Don't use this construcor.");
                return;
            }

            No             = ParseJSONValue<int>(node, "deck_no");
            LeaderCardUqId = ParseJSONValue<string>(node, "leader_card_uqid");

            if (!ValidateJSONValue(node, "card_uqid")) {
                Debug.LogError("bad json node.card_uqid key is null.");
            }

            var arr = node["card_uqid"].AsArray;

            // Each uqid is resolved in cardBox and the box's own card object is stored, so the
            // deck shares its cards with the box. Ids missing from the box are dropped, which can
            // leave the deck short of 16 cards or without its leader.
            foreach (JSONNode card in arr) {
                var uqId  = card.Value;
                var index = cardBox.SearchIndexByUqId(uqId);

                // 無視する。
                if (index < 0) {
                    continue;
                }

                var cardModel = cardBox[index];
                mList.Add(cardModel);
            }
        }

        private void ParseTrial(JSONNode node)
        {
            No = ParseJSONValue<int>(node, "deck_no");
            TrialDeckId = ParseJSONValue<string>(node, "trial_deck_id");
            DescriptionAssetBundleName = ParseJSONValue<string>(node, "desc_asset");
            Description = ParseJSONValue<string>(node, "desc", string.Empty);

            // Trial decks carry full card data, so their cards are built here rather than looked
            // up, and the first card becomes the leader.
            var cards = node["card"].AsArray;

            foreach (JSONNode card in cards) {
                var cardModel = CreateCard(card);
                mList.Add(cardModel);
            }

            LeaderCardUqId = mList[0].UqId;
        }

        private int CalculateAttackTotalByTribe(Tribe tribe)
        {
            // Sums ATK over the non-null cards of the given tribe; the result is 0 when none
            // match.
            var total = 0;

            foreach (ImmutableCardModel card in mList) {
                if (card == null) {
                    continue;
                }

                if (card.Tribe == tribe) {
                    total += card.ATK;
                }
            }

            return total;
        }

        private bool IsInvalidSameCardLimit(ImmutableCardModel newCard, ImmutableCardModel replacingCard)
        {
            // Counts deck cards that share newCard's RootCardId, skipping by reference the card
            // being replaced, and fails once the count reaches newCard.DeckLimitCount. Example:
            // with a limit of 2, two matching cards already in the deck fail the check, but
            // replacing one of them leaves a count of 1, which passes.
            var sameCardCount = 0;

            foreach (var card in mList) {
                if ((object)replacingCard == (object)card) {
                    continue;
                }

                if (newCard.RootCardId != card.RootCardId) {
                    continue;
                }

                sameCardCount++;
                if (sameCardCount >= newCard.DeckLimitCount) {
                    return true;
                }
            }

            return false;
        }

        private void ReplaceCardAtIndex(int index, ImmutableCardModel afterCard)
        {
            // The leader check runs before the slot is overwritten, because afterwards the old
            // uqid can no longer be matched.
            if (this[index] != null && LeaderCardUqId == this[index].UqId) {
                ChangeLeaderCard(afterCard.UqId);
            }

            if (index >= mList.Count) {
                return;
            }

            mList[index] = afterCard;
        }
    }
}
