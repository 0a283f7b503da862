namespace BraleZo.ReversiD.Battles.Models
{
    using System.Linq;
    using Common;
    using Newtonsoft.Json;
    using SimpleJSON;

    /// <summary>
    /// Boss serif.
    /// </summary>
    public class BossSerif
    {
        /// <summary>
        /// Every list starts empty so getters never return null when Initialize gets no data or a
        /// group is missing.
        /// </summary>
        [JsonProperty]
        private Serif[] _before = new Serif[] { };

        [JsonProperty]
        private Serif[] _normal_After_LOSE = new Serif[] { };

        [JsonProperty]
        private Serif[] _normal_After_WIN = new Serif[] { };

        [JsonProperty]
        private Serif[] _extra_After_LOSE = new Serif[] { };

        [JsonProperty]
        private Serif[] _extra_After_WIN = new Serif[] { };

        /// <summary>
        /// Initializes a new instance of the <see cref="BossSerif"/> class.
        /// </summary>
        public BossSerif() { }

        /// <summary>
        /// Initialize the specified before, after and extra_after.
        /// </summary>
        /// <param name="before">Before.</param>
        /// <param name="after">After.</param>
        /// <param name="extra_after">Extra after.</param>
        public void Initialize(JSONArray before, JSONArray after, JSONArray extra_after)
        {
            // A null array leaves the earlier or empty lines untouched instead of clearing them.
            if(before != null)
            {
                _before = before
                    .Childs
                    .Where(FilterValidData)
                    .Select(json => Serif.Create(json))
                    .ToArray();
            }

            if(after != null)
            {
                // Entries without a result field are grouped as "lose"; groups with any key other
                // than "win" or "lose" are dropped.
                after
                    .Childs
                    .Where(FilterValidData)
                    .GroupBy(json => json["result"] != null ? json["result"].Value : "lose")
                    .ToList()
                    .ForEach(group =>
                             {
                                 string key = group.Key;
                    
                                 if(key == "win")
                                 {
                                     // Only groups that are present are replaced, so a call with
                                     // only win lines keeps the earlier lose lines.
                                     _normal_After_WIN = GroupToArray(group);
                                 }
                                 else if(key == "lose")
                                 {
                                     _normal_After_LOSE = GroupToArray(group);
                                 }
                             });
            }

            if(extra_after != null)
            {
                extra_after
                    .Childs
                    .Where(FilterValidData)
                    .GroupBy(json => json["result"] != null ? json["result"].Value : "lose")
                    .ToList()
                    .ForEach(group =>
                             {
                                 string key = group.Key;
                    
                                 if(key == "win")
                                 {
                                     _extra_After_WIN = GroupToArray(group);
                                 }
                                 else if(key == "lose")
                                 {
                                     _extra_After_LOSE = GroupToArray(group);
                                 }
                             });
            }
        }

        /// <summary>
        /// Gets the serif before.
        /// </summary>
        /// <returns>Value.</returns>
        public Serif[] GetSerifBefore()
        {
            return _before;
        }

        /// <summary>
        /// Gets the serif after.
        /// </summary>
        /// <returns>Value.</returns>
        /// <param name="playerResult">Player result.</param>
        public Serif[] GetSerifAfter(BattleResult playerResult)
        {
            switch(playerResult)
            {
                // Lines are picked from the boss side: a player LOSE shows the boss's win lines
                // and a player CLEAR shows the boss's lose lines.
                case BattleResult.LOSE: return _normal_After_WIN;
                case BattleResult.CLEAR: return _normal_After_LOSE;
                // Results other than LOSE and CLEAR get a new empty array rather than null.
                default: return new Serif[] { };
            }
        }

        /// <summary>
        /// Gets the serif extra after.
        /// </summary>
        /// <returns>Value.</returns>
        /// <param name="playerResult">Player result.</param>
        public Serif[] GetSerifExtraAfter(BattleResult playerResult)
        {
            switch(playerResult)
            {
                // Uses the same player to boss reversal as GetSerifAfter, applied to the extra
                // lines.
                case BattleResult.LOSE: return _extra_After_WIN;
                case BattleResult.CLEAR: return _extra_After_LOSE;
                default: return new Serif[] { };
            }
        }

        /// <summary>
        /// Gets the serif after for each battle.
        /// </summary>
        /// <returns>Value.</returns>
        /// <param name="playerResult">Player result.</param>
        public Serif[] GetHowToBattleSerifAfter(BattleResult playerResult)
        {
            switch(playerResult)
            {
                // Here the player result is WIN, not CLEAR, and only that case gives the boss's
                // normal lose lines.
                case BattleResult.WIN: return _normal_After_LOSE;
                default: return new Serif[] { };
            }
        }

        /// <summary>
        /// Groups to array.
        /// </summary>
        /// <returns>Value.</returns>
        /// <param name="group">Group.</param>
        private static Serif[] GroupToArray(IGrouping<string, JSONNode> group)
        {
            return group
                .Select(json => Serif.Create(json))
                .ToArray();
        }

        /// <summary>
        /// Determines if data valid.
        /// </summary>
        /// <returns><c>true</c> if data valid; otherwise, <c>false</c>.</returns>
        /// <param name="json">JSON string.</param>
        private bool FilterValidData(JSONNode json)
        {
            // Must have a value. Is empty not included.
            return json["serif"] != null && !string.IsNullOrEmpty(json["serif"].Value);
        }

        /// <summary>
        /// Generate a key.
        /// </summary>
        /// <returns>Value.</returns>
        /// <param name="json">JSON string.</param>
        private string GenKey(JSONNode json)
        {
            // The default here is "win", which differs from the "lose" default used when
            // Initialize groups entries.
            return json["result"] != null ? json["result"].Value : "win";
        }
    }

    /// <summary>
    /// Serif.
    /// </summary>
    public struct Serif
    {
        /// <summary>
        /// Create the specified json.
        /// </summary>
        /// <param name="json">JSON string.</param>
        internal static Serif Create(JSONNode json)
        {
            // Missing fields fall back to an empty text, no action, and UNKNOWN result.
            return new Serif()
            {
                Value = json["serif"].ToValue(string.Empty),
                Action = json["action"].ToValue(BattleUIAction.NONE),
                Result = json["result"].ToValue(BattleResult.UNKNOWN),
            };
        }

        /// <summary>
        /// Gets the value.
        /// </summary>
        /// <value>The value.</value>
        [JsonProperty]
        public string Value { get; private set; }

        /// <summary>
        /// Gets the action.
        /// </summary>
        /// <value>The action.</value>
        [JsonProperty]
        public BattleUIAction Action { get; private set; }

        /// <summary>
        /// Gets the result.
        /// </summary>
        /// <value>The result.</value>
        [JsonProperty]
        public BattleResult Result { get; private set; }

        /// <summary>
        /// Returns a <see cref="System.String"/> that represents the current <see cref="Serif"/>.
        /// </summary>
        /// <returns>A <see cref="System.String"/> that represents the current <see cref="Serif"/>.</returns>
        public override string ToString()
        {
            return string.Format("[Serif: Value={0}, Action={1}, Result={2}]", Value, Action, Result);
        }
    }
}
