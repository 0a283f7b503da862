/*
 * Holds a battle deck built from a card list and a leader UID. Each constructor stores the cards,
 * picks the leader through SetLeaderByUID, and sums every card's HP and ATK into TotalHP and
 * TotalATK, so those totals reflect the list as it was at construction. Three InitializeWithJSON
 * overloads build decks from an enemy card array, from deck JSON that references a pool of
 * existing cards, or from deck JSON that embeds full card data. Equality compares identity,
 * totals, cards and leader, while the hash uses only Id and LeaderUId.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using Newtonsoft.Json;
using SimpleJSON;
using UnityEngine;

namespace BraleZo.ReversiD.Battles.Models
{
    /// <summary>
    /// 変更不可能な(リーダー以外の順番が変更できない)デッキモデル
    /// </summary>
    public class ImmutableDeckModel
    {
        /// <summary>
        /// 初期化
        /// </summary>
        /// <param name="id">デッキID</param>
        /// <param name="leaderUID">リーダのUID</param>
        /// <param name="cards">全カード</param>
        public ImmutableDeckModel(int id, string leaderUID, List<ICard> cards)
        {
            this.Id = id;
            this.LeaderUId = leaderUID;
            this.Cards = cards;
            this.SetLeaderByUID(leaderUID);
            this.CalcTotalHP();
            this.CalcTotalATK();
            var index = 0;
            // Numbers the cards 0, 1, 2… in list order. The JSON constructor does not do this, so
            // it keeps whatever AtlasIndex values it was given.
            Cards.ForEach(card => card.AtlasIndex = index++);
        }

        /// <summary>
        /// 初期化
        /// </summary>
        /// <param name="id">デッキID</param>
        /// <param name="cards">全カード</param>
        /// <param name="leader">リーダー</param>
        [JsonConstructor]
        public ImmutableDeckModel(int id, string leaderUId, Region region, List<ICard> cards, ICard leader)
        {
            this.Id = id;
            this.LeaderUId = leaderUId;
            this.Region = region;
            this.Cards = cards;
            this.Leader = leader;
            // Leader already holds the deserialized card at this point, so SetLeaderByUID first
            // clears its IsLeader flag before it picks the leader again from Cards.
            this.SetLeaderByUID(leaderUId);
            this.CalcTotalHP();
            this.CalcTotalATK();
        }

        /// <summary>
        /// Marks a deck built from enemy JSON; SetLeaderByUID then takes the first card as leader
        /// without matching the UID.
        /// </summary>
        public static readonly int ENEMY_DECK_ID = 9999;

        /// <summary>
        /// 初期化
        /// </summary>
        /// <param name="cardsNode">カードノード</param>
        public static ImmutableDeckModel InitializeWithJSON(JSONArray cardsNode)
        {
            List<ICard> cards = new List<ICard>(CommonDefinition.DECK_CAPACITY);
            foreach (JSONNode node in cardsNode)
            {
                // Writes a fresh GUID into each node before parsing. This gives every enemy card a
                // distinct UqId even if the JSON repeats a card, and it also changes the caller's
                // JSON.
                node["card_uqid"] = Guid.NewGuid().ToString();
                cards.Add(ImmutableCardModel.InitializeWithJSON(node));
            }

            // Requires at least one card, since cards[0] throws on an empty array. The first
            // card's new UqId becomes the leader UID.
            return new ImmutableDeckModel(ENEMY_DECK_ID, cards[0].UqId, cards);
        }

        /// <summary>
        /// 初期化
        /// </summary>
        public static ImmutableDeckModel InitializeWithJSON(JSONNode json, List<ICard> compositeCards)
        {
            string leaderUID = json["leader_card_uqid"].Value;

            int deckNo = json["deck_no"].AsInt;

            JSONArray cardUIDArray = json["card_uqid"] as JSONArray;
            List<ICard> cards = new List<ICard>(CommonDefinition.DECK_CAPACITY);
            cardUIDArray.Childs.ToList().ForEach(node =>
            {
                // Finds the first card in the pool whose UqId equals this entry. The deck order
                // follows the card_uqid array, not the pool.
                ICard card = compositeCards.FirstOrDefault(c =>
                {
                    return node.Value == c.UqId;
                });

                // Wraps the match in a new ImmutableCardModel built from it. The constructor's
                // AtlasIndex numbering is then applied to these new objects rather than to the
                // pool's cards.
                cards?.Add(new ImmutableCardModel((ImmutableCardModel)card));
            });

            return new ImmutableDeckModel(deckNo, leaderUID, cards);
        }

        /// <summary>
        /// 初期化
        /// </summary>
        /// <param name="json">ユーザのデッキJSONデータ</param>
        public static ImmutableDeckModel InitializeWithJSON(JSONNode json)
        {
            // リーダーカードのUID
            string leaderUID = json["leader_card_uqid"].Value;

            // デッキ番号
            int deckNo = json["deck_no"].AsInt;

            var cardsNode = json["cards"].AsArray;
            // Parses each element of "cards" directly, so no outside card pool is needed.
            List<ICard> cards = cardsNode.Childs.Select(j => ImmutableCardModel.InitializeWithJSON(j)).Cast<ICard>().ToList();

            return new ImmutableDeckModel(deckNo, leaderUID, cards);
        }

        /// <summary>
        /// Sums HP over every card; for example, cards with HP 10, 20 and 5 give 35. An empty list
        /// gives 0.
        /// </summary>
        private void CalcTotalHP()
        {
            // TotalHP calculation
            this.TotalHP = 0;
            foreach (var card in this.Cards)
            {
                this.TotalHP += card.HP;
            }
        }

        private void CalcTotalATK()
        {
            // TotalATK calculation
            this.TotalATK = 0;
            foreach (var card in this.Cards)
            {
                this.TotalATK += card.ATK;
            }
        }

        #region Properties

        /// <summary>
        /// デッキのID
        /// </summary>
        public int Id { get; private set; }

        /// <summary>
        /// リーダーカードのID
        /// </summary>
        public string LeaderUId { get; private set; }

        /// <summary>
        /// デッキの残HP合計
        /// </summary>
        public int TotalHP { get; private set; }

        /// <summary>
        /// デッキのATK合計
        /// </summary>
        public int TotalATK { get; private set; }

        /// <summary>
        /// 地域
        /// </summary>
        public Region Region { get; protected set; }

        /// <summary>
        /// デッキに含まれるカードコレクション
        /// </summary>
        public List<ICard> Cards { get; set; }

        /// <summary>
        /// Returns the same list as Cards, and the setter ignores its value. A subclass can
        /// override this getter to expose a different set.
        /// </summary>
        public virtual List<ICard> AllCards
        {
            get { return this.Cards; }
            protected set { }
        }

        /// <summary>
        /// デッキに含まれるリーダーカードモデル
        /// </summary>
        public ICard Leader { get; private set; }

        /// <summary>
        /// リーダーが設定されているか
        /// </summary>
        [JsonIgnore]
        public bool HasLeader
        {
            get { return this.Leader != null; }
        }

        /// <summary>
        /// デッキの所属部族
        /// </summary>
        [JsonIgnore]
        public Tribe Tribe
        {
            // With no leader, for example when the UID was empty or matched no single card, the
            // deck reports Tribe.UNKNOWN.
            get { return (this.HasLeader ? Leader.Tribe : Tribe.UNKNOWN); }
        }

        /// <summary>
        /// デッキの内容を文字列化
        /// </summary>
        /// <returns>デッキの内容を文字列化したもの</returns>
        public override string ToString()
        {
            string str = string.Empty;
            int count = 0;
            foreach (ICard card in this.Cards)
            {
                // The pre-increment numbers lines from 1. Two cards give "\n  1\t<card>\n
                // 2\t<card>", and an empty deck gives an empty string.
                str += "\n  " + ++count + "\t" + card;
            }

            return str;
        }

        /// <summary>
        /// インデクサ
        /// </summary>
        public ICard this[int index]
        {
            get { return Cards[index]; }
        }

        #endregion Properties

        /// <summary>
        /// UIDにより、デッキに含まれるリーダーカードを設定する.
        /// </summary>
        /// <param name="uid">カードのUID</param>
        private void SetLeaderByUID(string uid)
        {
            // An empty UID leaves Leader and LeaderUId exactly as they were and returns before any
            // flag changes.
            if (uid.Length == 0)
            {
                return;
            }

            if (this.Leader != null)
            {
                this.Leader.IsLeader = false;
            }

            if (this.Id == ENEMY_DECK_ID)
            {
                this.Leader = this.Cards[0];
            }
            else
            {
                var leaders = this.Cards.Where(card => card.UqId == uid).ToList();
                // Requires exactly one card with the UID. Zero or duplicate matches log a warning
                // and return before LeaderUId or IsLeader are updated.
                if (leaders.Count != 1)
                {
                    Debug.LogWarning(string.Format("failed set leader card in deck[{0}] since {1} card with the uid[{2}].", this.Id, leaders.Count, uid));
                    return;
                }

                this.Leader = leaders[0];
            }

            this.LeaderUId = uid;
            this.Leader.IsLeader = true;
        }

        /// <summary>
        /// 可変デッキモデルを取得する
        /// </summary>
        /// <returns>可変デッキモデル</returns>
        public ImmutableDeckModel GetMutableCopy()
        {
            // Passes a new list holding the same card references, so reordering the copy does not
            // reorder this deck's Cards.
            return new MutableDeckModel(Id, LeaderUId, new List<ICard>(Cards));
        }

        /// <summary>
        /// デッキのカードIDリスト
        /// </summary>
        [JsonIgnore]
        public IEnumerable<string> CardIDs
        {
            get { return Cards.Select(card => card.Id); }
        }

        public override int GetHashCode()
        {
            var result = 17;
            // Only Id and LeaderUId feed the hash. Equals also requires both to match, so equal
            // decks produce equal hashes.
            result *= 23 + Id.GetHashCode();
            result *= 23 + LeaderUId.GetHashCode();
            return result;
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            var model = obj as ImmutableDeckModel;
            if (model == null)
            {
                return false;
            }

            // Cards are compared element by element in order, using each card's Equals. When the
            // other deck has no leader, this deck must have none either.
            return model.Id == this.Id && model.LeaderUId == this.LeaderUId &&
                   model.TotalHP == this.TotalHP && model.TotalATK == this.TotalATK && model.Region == this.Region && model.Tribe == this.Tribe &&
                   model.Cards.SequenceEqual(this.Cards) &&
                   (!model.HasLeader ? model.HasLeader == this.HasLeader : model.Leader.Equals(this.Leader));
        }
    }
}
