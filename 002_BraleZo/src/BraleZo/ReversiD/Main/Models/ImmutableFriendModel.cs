/*
 * Holds one user's profile data, filled either from a SimpleJSON node through the virtual Parse or
 * by Newtonsoft.Json through the constructor marked JsonConstructor. Only properties without
 * JsonIgnore are written out when serializing, so after a round trip the ignored ones (request
 * number, comment, register time, counts) keep their defaults. MutableFriendListModel builds its
 * items through the CreateFriendModel hook as MutableFriendModel, which lets the list remove an
 * entry by user id or switch the friend flag on every entry in place.
 */
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Utils;
using Newtonsoft.Json;
using SimpleJSON;
using System;
using System.Collections.Generic;

namespace BraleZo.ReversiD.Main.Models
{
    public class ImmutableFriendModel : AppModel, IFriend, IUser
    {
        [JsonIgnore]
        public string FriendRequestNo { get; private set; }

        public ulong UserId { get; private set; }

        public string Username { get; private set; }

        [JsonIgnore]
        public string UserComment { get; private set; }

        [JsonIgnore]
        public double RegisterTime { get; private set; }

        [JsonIgnore]
        public DateTime RegisterDateTime { get; private set; }

        public double LastPlayTime { get; private set; }

        public int Rank { get; private set; }

        /// <summary>
        /// Stays null when the parsed node has no leader_card entry.
        /// </summary>
        public ImmutableCardModel LeaderCard { get; protected set; }

        [JsonIgnore]
        public bool IsNew { get; private set; }

        [JsonIgnore]
        public int BattleCount { get; private set; }

        public int BattleWonCount { get; private set; }

        [JsonIgnore]
        public int CurrentFriend { get; private set; }

        [JsonIgnore]
        public int MaxFriend { get; private set; }

        public ClassMatchId ClassMatchClassId { get; private set; }

        public CupTitleId CupTitleId { get; private set; }

        /// <summary>
        /// The setter is protected so that MutableFriendModel.ChangeIsFriend can change it after
        /// construction.
        /// </summary>
        public bool IsFriend { get; protected set; }

        public bool IsOfficial { get; protected set; }

        public string LastClassRankId { get; protected set; }

        public ImmutableHelperModel Helper { get; protected set; }

        public ClassMatchId LastHighestClassId { get; private set; }

        /// <summary>
        /// Leaves every property at its default; no parsing happens.
        /// </summary>
        public ImmutableFriendModel()
        {
        }

        public ImmutableFriendModel(JSONNode node)
        {
            // Parse is virtual and is called from here, so an override in a subclass runs before
            // that subclass's own constructor body.
            Parse(node);
        }

        /// <summary>
        /// Newtonsoft.Json matches these parameter names to the serialized property names when
        /// deserializing; the JsonIgnore properties are not parameters and stay at their defaults.
        /// </summary>
        [JsonConstructor]
        public ImmutableFriendModel(ulong userId
                                    , string username
                                    , ImmutableCardModel leaderCard
                                    , int battleWonCount
                                    , double lastPlayTime
                                    , int rank
                                    , CupTitleId cupTitleId
                                    , ClassMatchId classMatchClassId
                                    , bool isFriend
                                    , string lastClassRankId
                                    , ClassMatchId lastHighestClassId
                                    , bool isOfficial)
        {
            this.UserId = userId;
            this.Username = username;
            this.LeaderCard = leaderCard;
            this.BattleWonCount = battleWonCount;
            this.LastPlayTime = lastPlayTime;
            this.Rank = rank;
            this.CupTitleId = cupTitleId;
            this.ClassMatchClassId = classMatchClassId;
            this.IsFriend = isFriend;
            this.LastClassRankId = lastClassRankId;
            this.LastHighestClassId = lastHighestClassId;
            this.IsOfficial = isOfficial;
        }

        /// <summary>
        /// Builds a new helper model from the given node on each call; Parse uses it for the helper
        /// entry.
        /// </summary>
        public ImmutableHelperModel CreateHelper(JSONNode node)
        {
            return new ImmutableHelperModel(node);
        }

        /// <summary>
        /// Reads each field by key, passing a fallback beside the key, e.g. 0 for Rank and UNKNOWN
        /// for the class and cup enums.
        /// </summary>
        protected virtual void Parse(JSONNode node)
        {
            FriendRequestNo = ParseJSONValue<string>(node, "friend_request_no", null);
            // The id is read as a string and converted with UInt64.Parse; the "0" fallback gives
            // 0, while a non-numeric string makes the conversion throw a FormatException.
            UserId = UInt64.Parse(ParseJSONValue<string>(node, "user_id", "0"));
            Username = ParseJSONValue<string>(node, "user_name", string.Empty);
            UserComment = ParseJSONValue<string>(node, "user_comment", string.Empty);
            // Read as a long and kept as a double; RegisterDateTime is derived from it on the next
            // line, so that line must stay after this one.
            RegisterTime = ParseJSONValue<long>(node, "regist_time", 0L);
            RegisterDateTime = DateTimeUtils.FromUnixTime(RegisterTime);
            LastPlayTime = ParseJSONValue<double>(node, "last_play_time", 0);
            Rank = ParseJSONValue<int>(node, "rank", 0);
            // LeaderCard is built only when the key validates; otherwise it keeps its earlier
            // value, null for a new instance.
            if (ValidateJSONValue(node, "leader_card"))
            {
                LeaderCard = new ImmutableCardModel(node["leader_card"]);
            }
            IsNew = ParseJSONValue<bool>(node, "is_new", false);
            BattleCount = ParseJSONValue<int>(node, "battle_count", 0);
            BattleWonCount = ParseJSONValue<int>(node, "battle_won_count", 0);
            CurrentFriend = ParseJSONValue<int>(node, "curr_friend", 0);
            MaxFriend = ParseJSONValue<int>(node, "max_friend", 0);
            ClassMatchClassId = ParseEnum<ClassMatchId>(node, "class_match_class_id", ClassMatchId.UNKNOWN);
            CupTitleId = ParseEnum<CupTitleId>(node, "cup_title_id", CupTitleId.UNKNOWN);
            IsFriend = ParseJSONValue<bool>(node, "is_friend", false);
            IsOfficial = ParseJSONValue<bool>(node, "is_official", false);
            LastClassRankId = ParseJSONValue<string>(node, "last_class_rank_id", null);

            // Same rule for Helper, which goes through CreateHelper.
            if (ValidateJSONValue(node, "helper"))
            {
                Helper = CreateHelper(node["helper"]);
            }
            LastHighestClassId = ParseEnum<ClassMatchId>(node, "last_highest_class_id", ClassMatchId.UNKNOWN);
        }
    }

    public class MutableFriendListModel : ImmutableFriendListModel
    {
        public MutableFriendListModel(JSONNode node) : base(node)
        {
        }

        /// <summary>
        /// Removes only the first entry whose UserId matches; the return ends the loop right after
        /// the removal, so enumeration does not go on over the changed list. An unknown id leaves
        /// the list unchanged.
        /// </summary>
        public void Remove(ulong userId)
        {
            // The cast expects every item to be a MutableFriendModel, which CreateFriendModel
            // below provides for items built through it.
            foreach (MutableFriendModel friend in mList)
            {
                if (friend.UserId == userId)
                {
                    mList.Remove(friend);
                    return;
                }
            }
        }

        /// <summary>
        /// Sets the same IsFriend value on every entry; an empty list does nothing.
        /// </summary>
        public void ChangeIsFriend(bool isFriend)
        {
            foreach (MutableFriendModel friend in mList)
            {
                friend.ChangeIsFriend(isFriend);
            }
        }

        /// <summary>
        /// Factory hook that gives the list MutableFriendModel instances, so the two methods above
        /// can change them.
        /// </summary>
        protected override ImmutableFriendModel CreateFriendModel(JSONNode itemNode)
        {
            return new MutableFriendModel(itemNode);
        }
    }

    /// <summary>
    /// Adds the one write operation the base lacks: changing IsFriend.
    /// </summary>
    public class MutableFriendModel : ImmutableFriendModel
    {
        public MutableFriendModel(JSONNode node) : base(node)
        {
        }

        public void ChangeIsFriend(bool isFriend)
        {
            IsFriend = isFriend;
        }
    }
}
