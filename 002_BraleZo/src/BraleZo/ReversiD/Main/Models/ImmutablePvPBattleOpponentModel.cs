/*
 * A PvP opponent that extends the friend model with an NPC flag and deck, a real-time flag, the
 * play server and ticket for the match, a rank distance and a class match win streak. It can be
 * built from a JSON node alone, from a node plus a server and ticket supplied by the list model,
 * or by Newtonsoft.Json through the attributed constructor. NPCDeckToken and NPCDeck are marked
 * JsonIgnore and are not set by that constructor, so instances deserialized that way always have
 * them null.
 */
using System;
using SimpleJSON;
using Newtonsoft.Json;

using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;

namespace BraleZo.ReversiD.Main.Models
{
    public class ImmutablePvPBattleOpponentModel : ImmutableFriendModel
    {
        public ImmutablePvPBattleOpponentModel(JSONNode node) : base(node)
        {
        }

        /// <summary>
        /// PlayServer and Ticket are assigned before Parse so Parse keeps them instead of reading
        /// them from the node.
        /// </summary>
        public ImmutablePvPBattleOpponentModel(string playServer, string ticket, JSONNode node)
        {
            PlayServer = playServer;
            Ticket = ticket;

            Parse(node);
        }

        /// <summary>
        /// The friend fields go through to the base constructor, and only the opponent-specific
        /// ones are assigned here.
        /// </summary>
        [Newtonsoft.Json.JsonConstructor]
        public ImmutablePvPBattleOpponentModel(
                ulong userId,
                string username,
                ImmutableCardModel leaderCard,
                int battleWonCount,
                bool isNPC,
                bool realTime,
                string playServer,
                string ticket,
                int distance,
                int classMatchContinuosWonCount,
                double lastPlayTime,
                int rank,
                CupTitleId cupTitleId,
                ClassMatchId classMatchClassId,
                bool isFriend,
                string lastClassRankId,
                ClassMatchId lastHighestClassId,
                bool isOfficial
                ) : base(userId, username, leaderCard, battleWonCount, lastPlayTime, rank, cupTitleId, classMatchClassId, isFriend, lastClassRankId, lastHighestClassId, isOfficial)
        {
            this.IsNPC = isNPC;
            this.RealTime = realTime;
            this.PlayServer = playServer;
            this.Ticket = ticket;
            this.Distance = distance;
            this.ClassMatchContinuosWonCount = classMatchContinuosWonCount;
        }

        /// <summary>
        /// 対戦相手が NPC かどうかを取得します。
        /// </summary>
        [JsonProperty]
        public bool IsNPC { get; private set; }

        /// <summary>
        /// NPC 対戦相手のデッキトークン
        /// </summary>
        [JsonIgnore]
        public String NPCDeckToken { get; private set; }

        /// <summary>
        /// NPC の対戦デッキ情報
        /// </summary>
        [JsonIgnore]
        public CardDeckModel NPCDeck { get; private set; }

        /// <summary>
        /// Returns this same instance viewed as its base type; JsonIgnore keeps it out of
        /// serialized output.
        /// </summary>
        [JsonIgnore]
        public ImmutableFriendModel AsFriend
        {
            get { return this; }
        }

        /// <summary>
        /// 対戦が RealTime かどうかを取得します。
        /// </summary>
        [JsonProperty]
        public bool RealTime { get; private set; }

        /// <summary>
        /// 対戦に使用するサーバーを取得します。
        /// </summary>
        [JsonProperty]
        public string PlayServer { get; private set; }

        /// <summary>
        /// 対戦チケットを取得します。
        /// </summary>
        [JsonProperty]
        public string Ticket { get; private set; }

        /// <summary>
        /// 順位差を取得します。
        /// </summary>
        [JsonProperty]
        public int Distance { get; private set; }

        [JsonProperty]
        public int ClassMatchContinuosWonCount { get; private set; }

        /// <summary>
        /// ChangeLeaderCard and ChangeIsFriend change inherited friend state in place, so every
        /// holder of this instance sees the new value.
        /// </summary>
        public void ChangeLeaderCard(ImmutableCardModel newLeaderCard)
        {
            this.LeaderCard = newLeaderCard;
        }

        public void ChangeIsFriend(bool isFriend)
        {
            this.IsFriend = isFriend;
        }

        protected override void Parse(JSONNode node)
        {
            base.Parse(node);

            this.IsNPC = ParseJSONValue(node, "is_npc", false);

            // NPC data is read only for NPC opponents. For them npc_deck is read directly along
            // with its card array; a CardBoxModel is built from the cards and then used to build
            // the deck with DeckType.UNKNOWN.
            if (this.IsNPC)
            {
                this.NPCDeckToken = ParseJSONValue(node, "npc_deck_token", null as string);

                var deckNode = node["npc_deck"];
                var cardBox = new CardBoxModel(deckNode["card"].AsArray);
                this.NPCDeck = new CardDeckModel(DeckType.UNKNOWN, deckNode, cardBox);
            }

            RealTime = ParseJSONValue(node, "realtime", false);
            Distance = ParseJSONValue(node, "distance", 0);
            ClassMatchContinuosWonCount = ParseJSONValue(node, "class_match_continuous_won_count", 0);

            // Values supplied through the list constructor take precedence. The node's play_server
            // and ticket are used only when none were given.
            if (PlayServer == null)
            {
                PlayServer = ParseJSONValue(node, "play_server", null as string);
            }

            if (Ticket == null)
            {
                Ticket = ParseJSONValue(node, "ticket", null as string);
            }
        }
    }
}
