/*
 * Describes one granted reward: its kind, ID, rarity, rarity category, optional name, and whether
 * it is the first time a character was acquired. Instances come from the JSON constructor during
 * Json.NET deserialization or from the static Create factory. Because the setters are private, the
 * values are fixed once built.
 */
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using System;
using Newtonsoft.Json;

namespace BraleZo.ReversiD.Meta
{
    public class Reward
    {
        public Reward()
        {
        }

        /// <summary>
        /// Json.NET uses this constructor when deserializing, because the private setters cannot be
        /// written from outside; it matches each parameter to a JSON property by name.
        /// </summary>
        [JsonConstructor]
        public Reward(RewardType type, string id, Rarity rarity, RarityType rarityType, bool isFirstAquiredChara, string name = null)
        {
            this.Type = type;
            this.ID = id;
            this.Rarity = rarity;
            this.RarityType = rarityType;
            this.IsFirstAquiredChara = isFirstAquiredChara;
            this.Name = name;
        }

        public string ID { get; private set; }
        public RewardType Type { get; private set; }
        public Rarity Rarity { get; private set; }
        public RarityType RarityType { get; private set; }
        public bool IsFirstAquiredChara { get; private set; }

        /// <summary>
        /// IsCard and IsItem are worked out from Type on each read, so they always agree with it;
        /// any other RewardType makes both false.
        /// </summary>
        public bool IsCard { get { return Type == RewardType.CARD; } }
        public bool IsItem { get { return Type == RewardType.EVOITEM; } }
     
        public string Name { get; private set; }

        /// <summary>
        /// Builds the reward through the empty constructor and the private setters. Omitted
        /// arguments default to UNKNOWN rarities, false and a null name, so Create(type, id) gives
        /// a reward with only its kind and ID.
        /// </summary>
        public static Reward Create(RewardType type, string id, Rarity rarity = Rarity.UNKNOWN, RarityType rarityType = RarityType.UNKNOWN, bool isFirstAquiredChara = false, string name = null)
        {
            var reward = new Reward();
            reward.ID = id;
            reward.Type = type;
            reward.Rarity = rarity;
            reward.RarityType = rarityType;
            reward.IsFirstAquiredChara = isFirstAquiredChara;
            reward.Name = name;
            return reward;
        }


        public override string ToString()
        {
            // An UNKNOWN rarity prints as an empty slot. For example, a CARD with ID "7" and
            // unknown rarity gives "Reward [CARD] 7  firstAquiredChara:False", with two spaces.
            return string.Format("Reward [{0}] {1} {2} firstAquiredChara:{3}", Type, ID, Rarity != Rarity.UNKNOWN ? Rarity.ToString() : string.Empty, IsFirstAquiredChara);
        }
    }
}
