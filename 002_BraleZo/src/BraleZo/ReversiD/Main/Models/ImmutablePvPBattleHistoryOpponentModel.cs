/*
 * Holds one PvP battle history opponent, read once from a JSON node. The constructor parses every
 * field, and the private setters keep the values fixed afterwards. Each scalar falls back to a
 * default through AppModel's ParseJSONValue when its key is missing.
 */
using SimpleJSON;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;

namespace BraleZo.ReversiD.Main.Models
{
    public class ImmutablePvPBattleHistoryOpponentModel : AppModel
    {
        public ImmutablePvPBattleHistoryOpponentModel(JSONNode node)
        {
            Parse(node);
        }

        public string Username { get; private set; }
        public string UserComment { get; private set; }
        public string UserId { get; private set; }
        /// <summary>
        /// Built unconditionally from node["leader_card"] with no default, so its content depends
        /// on how ImmutableCardModel handles a missing node.
        /// </summary>
        public ImmutableCardModel LeaderCard { get; private set; }
        public int TotalHP { get; private set; }
        public int TotalATK { get; private set; }
        public int BattleCount { get; private set; }
        public int BattleWonCount { get; private set; }
        public int TitanDestroyCount { get; private set; }
        public int Rank { get; private set; }
        /// <summary>
        /// This and ClassMatchClassId default to null rather than an empty string, so absence shows
        /// up as null, not as emptiness.
        /// </summary>
        public string PromotionBattleMedalId { get; private set; }
        public string ClassMatchClassId { get; private set; }
        public bool IsNPC { get; private set; }

        private void Parse(JSONNode node)
        {
            // Name, comment and id default to an empty string. The counts and totals default to 0,
            // and IsNPC defaults to false.
            Username = ParseJSONValue<string>(node, "user_name", string.Empty);
            UserComment = ParseJSONValue<string>(node, "user_comment", string.Empty);
            UserId = ParseJSONValue<string>(node, "user_id", string.Empty);
            LeaderCard = new ImmutableCardModel(node["leader_card"]);
            BattleCount = ParseJSONValue<int>(node, "battle_count", 0);
            BattleWonCount = ParseJSONValue<int>(node, "battle_won_count", 0);
            TitanDestroyCount = ParseJSONValue<int>(node, "titan_destroy_count", 0);
            TotalHP = ParseJSONValue<int>(node, "total_hp", 0);
            TotalATK = ParseJSONValue<int>(node, "total_attack", 0);
            Rank = ParseJSONValue<int>(node, "rank", 0);
            PromotionBattleMedalId = ParseJSONValue<string>(node, "promotion_battle_medal_id", null);
            ClassMatchClassId = ParseJSONValue<string>(node, "class_match_class_id", null);
            IsNPC = ParseJSONValue<bool>(node, "is_npc", false);
        }
    }
}
