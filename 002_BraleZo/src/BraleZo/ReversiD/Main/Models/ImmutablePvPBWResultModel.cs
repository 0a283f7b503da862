/*
 * Result of a BW match read from JSON: a flag, the match id, before and after values for play
 * count, win count and today's win count, and an optional reward.
 */
using SimpleJSON;

using BraleZo.ReversiD.Models;

namespace BraleZo.ReversiD.Main.Models
{
    public class ImmutablePvPBWResultModel : AppModel
    {
        /// <summary>
        /// This constructor skips Parse, so strings stay null, counts stay 0 and Reward stays null
        /// (HasReward false). A parsed node instead turns missing strings into empty ones.
        /// </summary>
        public ImmutablePvPBWResultModel()
        {
        }

        public ImmutablePvPBWResultModel(JSONNode node)
        {
            Parse(node);
        }

        public string Flag { get; private set; }

        public string BWMatchID { get; private set; }

        /// <summary>
        /// 勝負前のプレイ回数
        /// </summary>
        public int PlayCountBefore { get; private set; }

        /// <summary>
        /// 勝負後のプレイ回数
        /// </summary>
        public int PlayCountAfter { get; private set; }

        /// <summary>
        /// 勝負前の勝利数
        /// </summary>
        public int WinCountBefore { get; private set; }

        /// <summary>
        /// 勝負後の勝利数
        /// </summary>
        public int WinCountAfter { get; private set; }

        /// <summary>
        /// 勝負前の本日の勝利数
        /// </summary>
        public int TodayWinCountBefore { get; private set; }

        /// <summary>
        /// 勝負後の本日の勝利数
        /// </summary>
        public int TodayWinCountAfter { get; private set; }

        public ImmutableRewardModel Reward { get; private set; }
        public bool HasReward
        {
            get { return Reward != null; }
        }

        /// <summary>
        /// Each before/after pair shows what one match changed; e.g. win_cnt_before 4 and
        /// win_cnt_after 5 mean the win count rose by one. A missing count is read as 0.
        /// </summary>
        private void Parse(JSONNode node)
        {
            Flag = ParseJSONValue(node, "flag", string.Empty);
            BWMatchID = ParseJSONValue(node, "bwmatch_id", string.Empty);
            PlayCountBefore = ParseJSONValue(node, "play_cnt_before", 0);
            PlayCountAfter = ParseJSONValue(node, "play_cnt_after", 0);
            WinCountBefore = ParseJSONValue(node, "win_cnt_before", 0);
            WinCountAfter = ParseJSONValue(node, "win_cnt_after", 0);
            TodayWinCountBefore = ParseJSONValue(node, "today_win_cnt_before", 0);
            TodayWinCountAfter = ParseJSONValue(node, "today_win_cnt_after", 0);
            // Reward is built only when ValidateJSONValue accepts the reward key. Otherwise it
            // stays null and HasReward reports false.
            Reward = ValidateJSONValue(node, "reward") ? new ImmutableRewardModel(node["reward"]) : null;
        }
    }
}
