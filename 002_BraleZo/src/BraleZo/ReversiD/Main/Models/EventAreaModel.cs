/*
 * Adds event-only fields to the battle area: PvP flag, event type, stamina, description link, map
 * type, win and play counts, and optional extra data that carries sound names. ParseRewards is a
 * helper that subclasses call with their own key to fill Rewards.
 */
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using SimpleJSON;

namespace BraleZo.ReversiD.Main.Models
{
    /// <summary>
    /// イベントのエリア情報
    /// </summary>
    public class EventAreaModel : BattleAreaModel
    {
        /// <summary>
        /// コンストラクタ（匿名ユーザを含むサーバーで管理してるユーザ）
        /// </summary>
        /// <param name="node"></param>
        public EventAreaModel(SimpleJSON.JSONNode node) : base(node)
        {
            // Parse already ran from the base constructor while AreaType was UNKNOWN. Parsing
            // again after setting EVENT rebuilds the stages with the event type.
            AreaType = Common.BattleAreaType.EVENT;
            Parse(node);
        }

        #region protected methods

        protected override void Parse(JSONNode node)
        {
            base.Parse(node);

            IsPvPEvent = ParseJSONValue(node, "is_pvp", false );
            EventType = ParseEnum<EventBattleType>(node, "event_type");
            DefaultStamina = ParseJSONValue(node, "stamina", 0);
            DescriptionURL = ParseJSONValue(node, "desc_url", (string)null);
            MapTypeId = ParseJSONValue(node, "map_type_id", (string)null);
            WinCount = ParseJSONValue(node, "win_cnt", 0);
            PlayCount = ParseJSONValue(node, "play_cnt", 0);
            // Extra and the sound names are set only when extra is present. Otherwise they keep
            // their earlier values, which are null on a new object.
            if (ValidateJSONValue(node, "extra"))
            {
                Extra = node["extra"];
                EventPageBgm = ParseJSONValue(Extra, "event_page_bgm", string.Empty);
                BattleBgm = ParseJSONValue(Extra, "battle_bgm", string.Empty);
                WinBgm = ParseJSONValue(Extra, "win_bgm", string.Empty);
                LoseBgm = ParseJSONValue(Extra, "lose_bgm", string.Empty);
                StageSelectClick = ParseJSONValue(Extra, "stage_select_click", string.Empty);
            }
        }

        protected void ParseRewards(JSONNode node, string key = "reward")
        {
            // Rewards is always replaced. A missing key or an empty array leaves an empty list
            // instead of keeping rewards from an earlier pass or another key.
            Rewards = new System.Collections.Generic.List<ImmutableRewardModel>();
            if (node[key] == null)
            {
                return;
            }
            JSONArray ary = node[key].AsArray;
            if (ary.Count == 0)
            {
                return;
            }
            foreach (JSONNode inner in ary)
            {
                ImmutableRewardModel reward = new ImmutableRewardModel(inner);
                Rewards.Add(reward);
            }
        }

        #endregion protected methods
    }
}
